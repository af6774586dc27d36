/*
 * Generates levels through StartLevel(level, seed, ...) and inspects the resulting map. It checks
 * the section chain, free paths, reachability and the placement of coins, diamonds and boxes. It
 * also checks that a level depends only on its number and seed, and how curves and biome changes
 * shape the section list. Describe turns a level into a string that can be compared, and Reachable
 * runs a breadth-first search over walkable tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // The level MapManager generates when the game scene loads: sections of the atlas along the street, curves,
    // biomes, coins, diamonds and boxes, and the street graphics shown as the camera reaches them.
    public class LevelGenerationTests : GameSceneTest
    {
        [Fact]
        public void TheLevelIsBuiltFromTheAtlasWithAWalkableWayFromStartToEnd()
        {
            // The second argument is the seed; the determinism test shows that the same seed
            // repeats a level.
            StartLevel(10, 0);

            var sections = Map.SectionMap.Sections;
            Assert.IsType<StartSection>(sections[0]);
            Assert.Contains(sections, s => s is CurveSection);
            Assert.IsType<EndSection>(sections.Last());
            // The sections form a gapless chain: each starts where the previous one ends, for
            // example one at 0 with length 10 is followed by one at 10.
            for (int i = 1; i < sections.Count; i++)
                Assert.Equal(sections[i - 1].LogicalStartPosition + sections[i - 1].Length, sections[i].LogicalStartPosition);
            Assert.Equal(sections.Last().LogicalStartPosition + sections.Last().Length, Map.LevelLength);
            Assert.True(Map.LevelLength >= DifficultyManager.LevelLength);
            // Atlas sections are the assets under Resources/Sections that are not code sections.
            // At least five placed sections must come from them, matched by their
            // OriginalSectionAsset.
            var atlas = Resources.LoadAll<Section>("Sections").Where(s => !s.CodeSection).ToList();
            Assert.True(sections.Count(s => atlas.Contains(s.OriginalSectionAsset)) >= 5);

            var end = sections.Last();
            var ends = new HashSet<Point>(end.GetFreePlayerPath().Select(p => end.GetWorldPosition(p)));
            // The end counts as reached when the search from the player's tile meets any tile of
            // the end section's free path.
            Assert.True(Reachable(PlayerTile).Overlaps(ends));
            foreach (var section in sections)
            {
                var path = section.GetFreePlayerPath().Select(p => section.GetWorldPosition(p)).ToList();
                Assert.All(path, tile => Assert.True(Map.IsWalkable(tile), section + " blocks its free path at " + tile));
                // Consecutive path tiles differ by exactly one on one axis, so a path has no
                // diagonal steps, jumps or repeated tiles.
                for (int i = 1; i < path.Count; i++)
                    Assert.Equal(1, Mathf.Abs(path[i].X - path[i - 1].X) + Mathf.Abs(path[i].Y - path[i - 1].Y));
            }

            var pathTiles = new HashSet<Point>(FreePath());
            var coins = Tiles<MapElementCoin>();
            // Coins equal 20% of the length, rounded: a 120-row level gets 24. Every coin lies on
            // the free path.
            Assert.Equal(Mathf.RoundToInt(Map.LevelLength * 0.2f), coins.Count);
            Assert.All(coins, tile => Assert.Contains(tile, pathTiles));
            // The cast throws if the private field is not a dictionary; the check needs at least
            // one spawned graphic.
            Assert.NotEmpty((System.Collections.IDictionary)Get(Scene.GraphicsManager, "_spawned"));

            // From level 59 the blocker fills place blockers, and none may close the one tile a curve is entered by.
            StartLevel(59, 0);
            end = Map.SectionMap.Sections.Last();
            Assert.True(Reachable(PlayerTile).Overlaps(end.GetFreePlayerPath().Select(p => end.GetWorldPosition(p))));
        }

        [Fact]
        public void TheSameSeedGivesTheSameLevelAndTheLevelNumberItsLengthAndDifficulty()
        {
            // The level is described with seed 7, run again with seed 7 and compared, then with
            // seed 8 it must differ.
            StartLevel(5, 7);
            var level = Describe();
            int length = Map.LevelLength;
            float difficulty = DifficultyManager.DifficultyFactor;

            StartLevel(5, 7);
            Assert.Equal(level, Describe());
            StartLevel(5, 8);
            Assert.NotEqual(level, Describe());

            // Level 40 must raise the difficulty factor by more than 0.3 and the length by more
            // than 30 rows over level 5.
            StartLevel(40, 7);
            Assert.True(DifficultyManager.DifficultyFactor > difficulty + 0.3f);
            Assert.True(Map.LevelLength > length + 30);
            StartLevel(2, 7);
            // No section may need more difficulty than the level has: a factor of 0.25 excludes
            // any section with AppearAtDifficultyPercent above 25.
            Assert.DoesNotContain(Map.SectionMap.Sections, s => s.AppearAtDifficultyPercent > DifficultyManager.DifficultyFactor * 100f);

            // The timed blockers' section asks for 1 to 2 blockers when easy (2 to 3 when hard): at level 14, at most 2.
            StartLevel(14, 0);
            var timed = Map.SectionMap.Sections.OfType<TimedBlockerSection>().ToList();
            Assert.Equal(2, timed.Count);
            // Each timed blocker is matched to its section through the curve map's logical
            // position and the section map.
            Assert.All(timed, s => Assert.InRange(Tiles<MapElementBlockerTimed>().Count(t =>
                Map.SectionMap.GetSectionForLogicalPosition(Map.CurveMap.GetLogicalPositionForStreetWorlPos(t)) == s), 1, 2));
        }

        [Fact]
        public void CurvesTurnTheStreetOneWayAfterTheOtherUnlessTheLevelHasNone()
        {
            StartLevel(30, 1);

            var sections = Map.SectionMap.Sections;
            var curves = sections.OfType<CurveSection>().ToList();
            Assert.Equal(2, curves.Count);
            // Sections before the first curve face Left; each curve flips the direction for the
            // sections after it, so Left, curve, Right, curve, Left.
            var direction = SectionDirection.Left;
            foreach (var section in sections)
            {
                if (section is CurveSection)
                {
                    direction = direction == SectionDirection.Left ? SectionDirection.Right : SectionDirection.Left;
                    // A curve is always followed by a CurveSpaceSection and paired with a
                    // direction-changing curve in the curve map at the same start. It lies at
                    // least 15 rows before the end.
                    Assert.IsType<CurveSpaceSection>(sections[sections.IndexOf(section) + 1]);
                    Assert.Contains(Map.CurveMap.Curves, c => c.IsChangingDirection && c.Direction == direction
                        && c.LogicalStartPosition == section.LogicalStartPosition);
                    Assert.True(section.LogicalStartPosition <= Map.LevelLength - 15);
                }
                else Assert.Equal(direction, section.SectionDirection);
            }

            // With curves turned off, no curve sections exist and every section faces Left.
            StartLevel(30, 1, curves: false);
            Assert.DoesNotContain(Map.SectionMap.Sections, s => s is CurveSection);
            Assert.All(Map.SectionMap.Sections, s => Assert.Equal(SectionDirection.Left, s.SectionDirection));
        }

        [Fact]
        public void ABiomeChangeIsCrossedOverABridgeIntoTheNewBiomesStreet()
        {
            StartLevel(30, 7);

            var sections = Map.SectionMap.Sections;
            // Single throws unless exactly one transition exists.
            var transition = sections.OfType<BiomeTransitionSection>().Single();
            var biomes = BiomeGenerator.Instance.CurrentBiomeMap;
            var park = biomes.GetForPosition(transition.LogicalStartPosition);
            Assert.Equal(BiomeType.Park, park.BiomeType);
            Assert.NotSame(park, biomes.GetForPosition(0));
            int index = sections.IndexOf(transition);
            // The short empty section just before the transition is left out of both biome checks
            // below: sections before it keep the start biome, while the transition and everything
            // after it belong to the park.
            Assert.IsType<ShortEmptySection>(sections[index - 1]);
            Assert.IsType<ParkEntranceSection>(sections[index + 1]);
            Assert.Same(park, transition.CurrentCurve.Biome);
            Assert.Equal(park.DefaultLevelWidth, transition.CurrentCurve.Width);
            Assert.All(sections.Take(index - 1), s => Assert.Same(biomes.GetForPosition(0), s.CurrentCurve.Biome));
            Assert.All(sections.Skip(index), s => Assert.Same(park, s.CurrentCurve.Biome));

            // At level 2 with the same seed, no biome change happens and the whole level stays
            // City.
            StartLevel(2, 7);
            Assert.All(Map.SectionMap.Sections, s => Assert.Equal(BiomeType.City, s.CurrentCurve.Biome.BiomeType));
        }

        [Fact]
        public void DiamondsAndBoxesJoinTheCoinsInLaterLevels()
        {
            // At level 5 only coins are placed. Level 20 adds exactly one diamond on the free path
            // and one box, which sits in a blocker fill section and also on the path.
            StartLevel(5, 13);
            Assert.Equal(Mathf.RoundToInt(Map.LevelLength * 0.2f), Tiles<MapElementCoin>().Count);
            Assert.Empty(Tiles<MapElementDiamond>());
            Assert.Empty(Tiles<MapElementBox>());

            StartLevel(20, 1);
            var pathTiles = new HashSet<Point>(FreePath());
            var diamonds = Tiles<MapElementDiamond>();
            Assert.Single(diamonds);
            Assert.Contains(diamonds[0], pathTiles);
            var box = Assert.Single(Tiles<MapElementBox>());
            var boxSection = Map.SectionMap.GetSectionForLogicalPosition(Map.CurveMap.GetLogicalPositionForStreetWorlPos(box));
            Assert.IsType<BlockerFillSection>(boxSection);
            Assert.Contains(box, pathTiles);
        }

        // Every tile with what lies on it, the sections in order: equal for equal levels.
        static string Describe()
        {
            // The tile entries are sorted, so the order GetElements returns them in does not
            // matter.
            var tiles = Map.GameplayLayout.GetElements().Select(e => e.Key + ":" + e.Value.TopMost.GetType().Name).OrderBy(t => t);
            var sections = Map.SectionMap.Sections.Select(s => s + "@" + s.LogicalStartPosition + "/" + s.Length);
            return string.Join(" ", sections) + "\n" + string.Join(" ", tiles);
        }

        // The tiles the animal can get to from tile, hopping over walkable ground (around the blockers).
        static HashSet<Point> Reachable(Point from)
        {
            // Breadth-first search over the four neighbours. The start tile is always in the
            // result, even when it is not walkable itself.
            var seen = new HashSet<Point> { from };
            var open = new Queue<Point>(seen);
            while (open.Count > 0)
            {
                var tile = open.Dequeue();
                foreach (var step in new[] { new Point(0, 1), new Point(1, 0), new Point(-1, 0), new Point(0, -1) })
                {
                    var next = tile + step;
                    // The seen check runs before IsWalkable, so each tile is tested only once.
                    // IsWalkable also gets the tile the step comes from.
                    if (!seen.Contains(next) && Map.IsWalkable(next.X, next.Y, false, tile) && seen.Add(next)) open.Enqueue(next);
                }
            }
            return seen;
        }

        // Winter runs from December over the new year to the end of February, and snows the sidewalks over.
        [Fact]
        public void WinterRunsOverTheNewYearAndSnowsTheSidewalksOver()
        {
            // Reads the private season list and takes its single Winter entry; Single throws if
            // there is none or more than one.
            var winter = ((List<SeasonSettings.SeasonSetup>)Get(SeasonSettings.Instance, "_seasons")).Single(s => s.Season == SeasonSettings.Season.Winter);
            Assert.All(new[] { new DateTime(2026, 12, 1), new DateTime(2027, 1, 15), new DateTime(2028, 2, 29) }, d => Assert.True(winter.Contains(d)));
            Assert.All(new[] { new DateTime(2026, 11, 30), new DateTime(2027, 3, 1), new DateTime(2027, 7, 1) }, d => Assert.False(winter.Contains(d)));
            // Winter's only mesh replacement must swap out the sidewalk mesh loaded from
            // Resources.
            Assert.Same(Resources.Load<VaryingLengthMesh>("Graphics/Sidewalk"), winter.VaryingMeshReplacements.Single().Original);
        }
    }
}
