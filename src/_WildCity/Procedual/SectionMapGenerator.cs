/*
 * Drives level generation as a coroutine. It lays down a start section, an optional powerup
 * tutorial followed by an empty blocker fill, then keeps asking the atlas for sections until the
 * position reaches three units before the level end, and closes with an end section. Each pick may
 * be wrapped by required before and after code sections and by one-unit blocker fills. Curves,
 * chill sections and biome transitions are checked after each pick. Sections queued through
 * SpawnNext wait in a static queue that is flushed at fixed points. Create must run first, since
 * RegisterHorizontalLane and SpawnNext use the map and queue it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _WildCity.PowerUp;
using _WildCity.Procedual;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Procedual
{
    public static class SectionMapGenerator
    {
        /// <summary>
        /// Holds sections queued by SpawnNext until the next flush; Create replaces it.
        /// </summary>
        private static Queue<Section> _sectionsToSpawn;
        /// <summary>
        /// Debug runs allow the same section type twice in a row.
        /// </summary>
        private static bool _isDebug;
        private static SectionMap _sectionMap;

        internal static IEnumerator Create(SectionMap map, ProcedualLevelParameters parameters,
            List<Section> debugSections = null, List<Section> debugSectionAtlas = null,
            bool debugSectionsFillWithRandom = false)
        {
            _sectionMap = map;
            _isDebug = debugSections != null && debugSections.Count > 0;
            CurveManager.Initialize(parameters);
            ChillSectionManager.Initialize();
            _sectionsToSpawn = new Queue<Section>();

            // Instantiate makes a separate copy, so changes during initialization land on the copy
            // rather than the shared code asset.
            StartSection start = UnityEngine.Object.Instantiate(SectionAtlas.GetCodeSectionByType<StartSection>());

            //Power up tut section, empty
            Section powerupTutorialSection = THUtils.Singleton<TutorialManager>.Instance.GetPowerupTutorialSectionAndActivate(start.Length);
            
            ContinuousParameters continuous = SectionMap.ContinuousParameters;
            //Shift start section position when we have a power tutorial
            if (powerupTutorialSection != null && parameters.LevelNumber > 0)
            {
                // Moves the start back by the start section's length minus one. E.g. a length of 5
                // shifts position 0 to -4, and the world position is recomputed from the first
                // curve to match.
                continuous.LogicalPosition -= (start.Length - 1);
                continuous.WorldPosition = (Map.Point)CurveMap.Instance.Curves[0].GetWorldPosition(continuous.LogicalPosition);
            }
            
            map.AddSection(start);

            //Add power up section
            if (powerupTutorialSection != null)
            {
                map.AddSection(powerupTutorialSection);
                BlockerFillSection blocker = UnityEngine.Object.Instantiate(SectionAtlas.GetCodeSectionByType<BlockerFillSection>());
                blocker.SetEmpty();
                map.AddSection(blocker);
            }
            // Stops three units short of LevelLength; e.g. length 60 loops while position < 57.
            int maxLengthWithoutEndSection = DifficultyManager.LevelLength - 3;
            while (continuous.LogicalPosition < maxLengthWithoutEndSection)
            {
                if (LevelGenerator.ShouldPauseGenerating())
                {
                    yield return null;
                }

                // Same three-unit margin; SectionAtlas returns a blocker fill when this reaches 1.
                continuous.LevelLengthLeft = DifficultyManager.LevelLength - continuous.LogicalPosition - 3;

                // Seeding from the position makes each pick repeatable for a given level seed.
                Random.seed = parameters.Seed + continuous.LogicalPosition;
                Section section = GetNextSection(map);
                // A null section means the debug queue ran out without random fill, which ends the
                // loop early.
                if (section == null)
                    break;

                //blocker section att the start if with an embpty section
                SpawnBlockerFillSection(map, section, true);

                // Required sections bracket the chosen one; AddRequiredSection skips a type that
                // the map already ends with.
                AddRequiredSection(section.RequiredSectionBeforeType, map);

                map.AddSection(section);

                AddRequiredSection(section.RequiredSectionAfterType, map);

                //spawn potential queued sections
                SpawnQueuedSections(map);

                // Adds a trailing blocker fill when allowed; it is queued and flushed at once,
                // ahead of any curve.
                SpawnBlockerFillSection(map, section, false);
                if (CurveManager.CheckCurve(parameters, map) == false)
                {
                    //only spawn these sections if we didn't already spawn a curve
                    ChillSectionManager.CheckChillSection(section);
                }

                // Flushes anything queued since the last flush before the biome check appends more
                // sections.
                SpawnQueuedSections(map);

                CheckSwitchBiome(map);
            }

            CheckPowerupSpawning();
            Section endSection = UnityEngine.Object.Instantiate(GetEndSection(parameters));
            map.AddSection(endSection);
            SpawnQueuedSections(map);
            // Sets all pick weights back to 1 so the next level starts from base probabilities.
            SectionAtlas.Reset();
            yield return null;
        }

        private static void CheckPowerupSpawning()
        {
            if (THUtils.Singleton<PowerupManager>.Instance.AllPowerupsPlaced == false)
            {
                Section lastSection = _sectionMap.Sections[_sectionMap.Sections.Count - 1];
            }
        }

        /// <summary>
        /// Level 0 ends with ZooEscapeSection, every other level with EndSection.
        /// </summary>
        private static Section GetEndSection(ProcedualLevelParameters parameters)
        {
            if (parameters.LevelNumber == 0)
            {
                return SectionAtlas.GetCodeSectionByType<ZooEscapeSection>();
            }

            return SectionAtlas.GetCodeSectionByType<EndSection>();
        }

        /// <summary>
        /// When the biome at the current position differs from the last curve's biome, appends a
        /// short empty section and a transition section set to the new biome. For moves into or out
        /// of the park, a park entrance section follows.
        /// </summary>
        private static void CheckSwitchBiome(SectionMap map)
        {
            BiomeHolder currentBiome = THUtils.ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetForPosition(SectionMap.ContinuousParameters.LogicalPosition);
            BiomeHolder lastBiome = CurveMap.Instance.GetLastCurve().Biome;
            if (lastBiome != currentBiome)
            {
                BiomeTransitionSection transitionSectionAsset = SectionAtlas.GetCodeSectionByType<BiomeTransitionSection>();
                BiomeTransitionSection transitionSection = UnityEngine.Object.Instantiate(transitionSectionAsset);
                transitionSection.OriginalSectionAsset = transitionSectionAsset;
                transitionSection.SetBiome(currentBiome);
                map.AddSection(UnityEngine.Object.Instantiate(SectionAtlas.GetCodeSectionByType(typeof(ShortEmptySection))));
                map.AddSection(transitionSection);
                Section afterSection = transitionSection.GetAfterTransitionSection(lastBiome.BiomeType);
                if (afterSection != null)
                {
                    Section section = UnityEngine.Object.Instantiate(afterSection);
                    section.OriginalSectionAsset = afterSection;
                    map.AddSection(section);
                }
            }
        }

        /// <summary>
        /// Does nothing for a null type or a type without a loaded code section, and avoids adding
        /// the same type twice in a row.
        /// </summary>
        private static void AddRequiredSection(Type requiredSectionType, SectionMap map)
        {
            Section lastSection = map.Sections.LastOrDefault();
            if (lastSection != null && lastSection.GetType() == requiredSectionType)
            {
                return;
            }

            Section requiredSection = SectionAtlas.GetCodeSectionByType(requiredSectionType);
            if (requiredSection != null)
            {
                Section section = UnityEngine.Object.Instantiate(requiredSection);
                section.OriginalSectionAsset = requiredSection;
                map.AddSection(section);
            }
        }

        /// <summary>
        /// Adds at most one one-unit blocker fill beside a section. It is skipped when a required
        /// section already takes that side, or in about 10% of cases where the section doesn't
        /// demand one. It is also skipped when the map already ends with a blocker fill, or near
        /// the end. E.g. LevelLength 60, position 52 and section length 4 give 56 &gt;= 56, so none
        /// is added.
        /// </summary>
        private static void SpawnBlockerFillSection(SectionMap map, Section section, bool isBefore)
        {
            bool requiredBlockerFill = isBefore ? section.RequiresBlockerFillBefore : section.RequiresBlockerFillAfter;
            if (isBefore && section.RequiredSectionBeforeType != null)
            {
                return;
            }

            if (!isBefore && section.RequiredSectionAfterType != null)
            {
                return;
            }

            if (requiredBlockerFill == false && UnityEngine.Random.value < 0.1f)
            {
                return;
            }

            if (map.Sections.LastOrDefault() is BlockerFillSection)
            {
                return;
            }

            if (SectionMap.ContinuousParameters.LogicalPosition + section.Length >= (DifficultyManager.LevelLength - 4))
            {
                return;
            }

            Section asset = SectionAtlas.GetCodeSectionByType<BlockerFillSection>();
            BlockerFillSection blockerFillSection = (BlockerFillSection) UnityEngine.Object.Instantiate(asset);
            blockerFillSection.OriginalSectionAsset = asset;
            // Passes the section's custom width to Setup when positive, else the current street
            // width.
            if (section.CustomStreetWidth > 0)
            {
                blockerFillSection.Setup(1, section.CustomStreetWidth);
            }
            else
            {
                blockerFillSection.Setup(1, SectionMap.ContinuousParameters.StreetWidth);
            }

            SpawnNext(blockerFillSection);
            SpawnQueuedSections(map);
        }

        /// <summary>
        /// Records the row as blocked once; the row goes into the street-lane list only when
        /// dontSpawnStreet is true.
        /// </summary>
        public static void RegisterHorizontalLane(int logicalPosition, bool dontSpawnStreet = false)
        {
            if (!_sectionMap.HorizontalBlocked.Contains(logicalPosition))
            {
                _sectionMap.HorizontalBlocked.Add(logicalPosition);
            }

            if (!dontSpawnStreet)
            {
                return;
            }

            if (!_sectionMap.HorizontalStreetLanes.Contains(logicalPosition))
            {
                _sectionMap.HorizontalStreetLanes.Add(logicalPosition);
            }
        }

        /// <summary>
        /// Outside debug, rerolls up to four times to avoid repeating the previous section's type,
        /// then accepts a repeat. The result is a fresh copy linked to its asset through
        /// OriginalSectionAsset.
        /// </summary>
        private static Section GetNextSection(SectionMap map)
        {
            Section section = SectionAtlas.GetSection();
            if (section == null)
            {
                return null;
            }

            int tries = 0;
            while (map.Sections.Count > 0 && (!_isDebug && map.Sections.Last().GetType() == section.GetType()))
            {
                section = SectionAtlas.GetSection();
                tries++;
                if (tries > 3)
                {
                    break;
                }
            }

            Section result = UnityEngine.Object.Instantiate(section);
            result.OriginalSectionAsset = section;
            return result;
        }

        /// <summary>
        /// Drains the queue into the map in first-in, first-out order.
        /// </summary>
        private static void SpawnQueuedSections(SectionMap map)
        {
            while (_sectionsToSpawn.Count > 0)
            {
                Section section = _sectionsToSpawn.Dequeue();
                map.AddSection(section);
            }
        }

        /// <summary>
        /// The queued section is not in the map until the next SpawnQueuedSections call.
        /// </summary>
        public static void SpawnNext(Section section)
        {
            _sectionsToSpawn.Enqueue(section);
        }

        private static Section GetRandomSection()
        {
            return SectionAtlas.GetSection();
        }
    }
}
