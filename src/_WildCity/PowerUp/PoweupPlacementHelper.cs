/*
 * Picks world points for powerups inside blocker fill sections of the current section map. It
 * keeps points away from the level ends, from direction-changing curves and from one another, and
 * applies per-type rules for RescueRing, SlowMotion and Dash. GetPlacements gathers candidate
 * sections and blocked areas, then draws the requested types and places each with TryFindPosition.
 * Failed types are retried with easy-placeable types under looser blocking, first allowing
 * closeness to other powerups, then allowing curve areas.
 */
using System.Collections.Generic;
using System.Linq;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using ProceduralToolkit;
using THUtils;
using UnityEngine;
using Unitilities.Tuples;

namespace _WildCity.PowerUp
{
    public class PoweupPlacementHelper : ScriptableSingleton<PoweupPlacementHelper>
    {
        [SerializeField] private int _minDistanceFromStart = 10;
        [SerializeField] private int _minDistanceFromEnd = 10;
        [SerializeField] private int _minDistanceToCurve = 10;
        [SerializeField] private int _distanceBetweenItems = 10;
        [SerializeField] private int _distanceBetweenSlowmotionAndRiver = 25;
        private readonly List<PowerupType> _easyPlaceablePowerups = new List<PowerupType>()
        {
            PowerupType.BirdCall,
            PowerupType.CoinMagnet,
            PowerupType.Invincibility,
            PowerupType.Shield,
            PowerupType.SlowMotion,
        };
        
        private List<Section> _sectionWithPowerup;
        private List<Section> _blockerFillSections;
        private List<BlockedArea> _blockedAreas;
        
        /// <summary>
        /// Covers level positions from StartPosition to StartPosition + Length, both ends included.
        /// Priority decides which placement passes still respect it.
        /// </summary>
        private struct BlockedArea
        {
            public readonly int StartPosition;
            public readonly int Length;
            public readonly string Reason;
            public readonly int Priority;

            public BlockedArea(int startPosition, int length, string reason, int priority)
            {
                StartPosition = startPosition;
                Length = length;
                Reason = reason;
                Priority = priority;
            }
        }

        private static bool CheckRescueRingPlacement(Section fillSection)
        {
            return fillSection is WaterBlockerFillSection && fillSection.NextSection is WaterSectionBase;
        }

        public List<Tuple2<PowerupType, Point>> GetPlacements(List<PowerupType> powerupsToPlace, int amount)
        {
            List<Tuple2<PowerupType, Point>> positions = new List<Tuple2<PowerupType, Point>>();
            _sectionWithPowerup = new List<Section>();
            _blockerFillSections = new List<Section>();
            
            for (int i = 0; i < MapManager.Instance.SectionMap.Sections.Count; i++) 
            {
                Section section = MapManager.Instance.SectionMap.Sections[i];
                if (section is BlockerFillSection || section is WaterBlockerFillSection)
                {
                    // Start positions must lie strictly inside the margins. Example: level length
                    // 200 with both margins 10 allows 11 to 189.
                    if (section.LogicalStartPosition > _minDistanceFromStart && section.LogicalStartPosition < MapManager.Instance.LevelLength - _minDistanceFromEnd)
                    {
                        _blockerFillSections.Add(section);
                    }
                }
            }
            
            _blockedAreas = new List<BlockedArea>();
            for (int i = 0; i < CurveMap.Instance.Curves.Count; i++)
            {
                Curve curve = CurveMap.Instance.Curves[i];
                if (curve.IsChangingDirection)
                {
                    // Blocks the stretch leading up to each direction change. Example: a curve
                    // starting at 50 blocks 40 to 50 at priority 2, so it still counts in the
                    // second pass.
                    _blockedAreas.Add(new BlockedArea(curve.LogicalStartPosition - _minDistanceToCurve, _minDistanceToCurve, "Curve", 2));
                }
            }
            
            // Draws amount types from the given list. Repeats follow RandomBucket's rules rather
            // than being uniform.
            RandomBucket<PowerupType> bucket = new RandomBucket<PowerupType>(bucketAmount: 2, keepOldItems: false, distinctValues: powerupsToPlace);
            List<PowerupType> powerupsToPlaceNow = new List<PowerupType>();
            for (int i = 0; i < amount; i++)
            {
                powerupsToPlaceNow.Add(bucket.Next);
            }

            int failedToPlace = 0;
            foreach (var item in powerupsToPlaceNow)
            {
                if (!TryFindPosition(item, ref positions, 0))
                {
                    failedToPlace++;
                }
            }

            // Only types without special placement rules are used as retry replacements. With none
            // unlocked, failed items stay unplaced.
            List<PowerupType> affordableUnlockedPowerups = powerupsToPlace.Where(s => _easyPlaceablePowerups.Contains(s)).ToList();
            if (affordableUnlockedPowerups.Count > 0)
            {
                int affordableFails = 0;
                for (int i = 0; i < failedToPlace; i++)
                {
                    PowerupType randomPowerup = affordableUnlockedPowerups.GetRandom();
                    // Minimum priority 2 ignores the priority-0 spacing between powerups but still
                    // respects curve areas.
                    if (!TryFindPosition(randomPowerup, ref positions, 2))
                    {
                        Debug.LogWarning("Could not place powerup without spawning inside curves" + randomPowerup);
                        affordableFails++;
                    }
                }

			    for (int i = 0; i < affordableFails; i++)
                {
                    PowerupType randomPowerup = affordableUnlockedPowerups.GetRandom();
                    // Minimum priority 3 ignores every blocked area. Only the
                    // one-powerup-per-section limit and type rules remain.
                    if (!TryFindPosition(randomPowerup, ref positions, 3))
                    {
                        Debug.LogWarning("Could not place powerup at all " + randomPowerup);
                    }
                }
			}
			else
			{
                Debug.LogWarning("Could not place all items because all unlocked powerups have special rules");
            }
            
            return positions;
        }

        /// <summary>
        /// Shuffling makes the first suitable section a random one. A section qualifies when it
        /// holds no powerup yet, lies outside blocked areas at or above minPriority, and meets the
        /// type rule. On success the list, the blocked areas and the used sections all grow.
        /// </summary>
        private bool TryFindPosition(PowerupType powerupType, ref List<Tuple2<PowerupType, Point>> positions, int minPriority)
        {
            _blockerFillSections.Shuffle();
            for (int i = 0; i < _blockerFillSections.Count; i++)
            {
                Section fillSection = _blockerFillSections[i];
                if (!_sectionWithPowerup.Contains(fillSection) && !IsBlockedByOtherPowerup(fillSection, minPriority) && FitsPowerupRequirements(fillSection, powerupType))
                {
                    Point point = fillSection.GetFreePlayerPath().GetRandom();
                    Point worldPosition = fillSection.GetWorldPosition(point);
                    positions.Add(new Tuple2<PowerupType, Point>(powerupType, worldPosition));
                    // Spaces later powerups by blocking from 10 before to 10 after this section's
                    // start with the defaults. Example: a section at 80 blocks 70 to 90.
                    _blockedAreas.Add(new BlockedArea(fillSection.LogicalStartPosition - _distanceBetweenItems, _distanceBetweenItems * 2, "powerup: " + powerupType, 0));
                    _sectionWithPowerup.Add(fillSection);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Types without a case have no extra rule.
        /// </summary>
        private bool FitsPowerupRequirements(Section fillSection, PowerupType powerupType)
        {
            switch (powerupType)
            {
                case PowerupType.RescueRing:
                    return CheckRescueRingPlacement(fillSection);
                    
                case PowerupType.SlowMotion:
                    return CheckSlowmoPlacement(fillSection, powerupType);
                  
                    
                case PowerupType.Dash:
                    return CheckDashPlacement(fillSection);
                default:
                    return true;
            }
        }

        private bool CheckDashPlacement(Section fillSection)
        {
            BiomeMap map = ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap;
            int startPos = fillSection.LogicalStartPosition;
            // Requires the biome at the section start to match the biome 15 units further on.
            return map.GetForPosition(startPos) == map.GetForPosition(startPos + 15);
        }

        /// <summary>
        /// Walks forward from this section, adding lengths until they reach the set distance. It
        /// fails on any water section within reach. Example: two 10-long sections then water puts
        /// the water at offset 20, under 25, so placement fails. Running out of sections passes.
        /// </summary>
        private bool CheckSlowmoPlacement(Section fillSection, PowerupType powerupType)
        {
            int rightOffset = 0;
            var currentSection = fillSection;
            while (rightOffset < _distanceBetweenSlowmotionAndRiver)
            {
                if (currentSection == null)
                {
                    return true;
                }
                
                if (currentSection is WaterSectionBase)
                {
                    return false;
                }
                
                rightOffset += currentSection.Length;
                currentSection = currentSection.NextSection;
            }

            return true;
        }

        private bool IsBlockedByOtherPowerup(Section blockerFillSection, int minPriority)
        {
            for (int i = 0; i < _blockedAreas.Count; i++)
            {
                BlockedArea blockedArea = _blockedAreas[i];
                // Both bounds are inclusive, matching the area's covered range.
                if (blockedArea.Priority >= minPriority && blockerFillSection.LogicalStartPosition >= blockedArea.StartPosition && blockerFillSection.LogicalStartPosition <= blockedArea.StartPosition + blockedArea.Length)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
