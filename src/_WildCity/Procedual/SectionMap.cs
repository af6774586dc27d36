/*
 * Holds the ordered sections of one level together with the lane bookkeeping that filling them
 * produces. The constructor replaces the static ContinuousParameters that the atlas and generator
 * read while building. It seeds street width from the biome at position 0 and the first powerup
 * target from the powerup map. AddSection appends sections and links each to its predecessor. Fill
 * then runs them in order as a coroutine with a per-section seed, and places street graphics only
 * after all have filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _WildCity.PowerUp;
using _WildCity.Procedual;

namespace _WildCity.Procedual
{
    public class SectionMap
    {
        /// <summary>
        /// Kept in placement order; lookups below scan it front to back.
        /// </summary>
        public List<Section> Sections = new List<Section>();
        public PowerupManager.PowerupMap PowerupMap;

        /// <summary>
        /// Static, so all sections share one level's generation state until the next SectionMap is
        /// constructed.
        /// </summary>
        public static ContinuousParameters ContinuousParameters;
        /// <summary>
        /// Logical rows registered as horizontal lanes during Fill; registration adds each value at
        /// most once.
        /// </summary>
        public List<int> HorizontalBlocked;
        public List<int> HorizontalStreetLanes;

        public SectionMap(ProcedualLevelParameters levelParameters)
        {
            PowerupMap = THUtils.Singleton<PowerupManager>.Instance.CurrentPowerupMap;
            Unitilities.Tuples.Tuple2<int, _WildCity.Data.PowerupType> nextPowerup = PowerupMap.GetNextPowerup();
            ContinuousParameters = new ContinuousParameters(levelParameters)
            {
                StreetWidth = THUtils.ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap
                    .GetForPosition(0).DefaultLevelWidth,
                EmptyLevel = levelParameters.EmptyLevel,
                Direction = levelParameters.StartDirection
            };
            if (nextPowerup != null)
            {
                ContinuousParameters.NextPowerup = nextPowerup.second;
                ContinuousParameters.NextPowerupLogicalPosition = nextPowerup.first;
            }
            else
            {
                // With no powerup left, the target is set to 10,000,000, so BlockerFillSection's
                // check NextPowerupLogicalPosition <= LogicalStartPosition stays false at ordinary
                // positions.
                ContinuousParameters.NextPowerupLogicalPosition = 10000000;
            }

            
            HorizontalBlocked = new List<int>();
            HorizontalStreetLanes = new List<int>();
        }
        
        public string GetDataAsString()
        {
            string result = "Sections: \n";

            foreach (Section section in Sections)
            {
                result += string.Format("Section Type: {0} , start position: {1} , length: {2} \n", section, section.StartPosition,
                    section.Length);
            }

            return result;
        }
        
        public IEnumerator Fill(_WildCity.Map.GameplayLayout gameplayLayout, GenericGraphicsLayout genericGraphicsLayout, int seed)
        {
            foreach (Section section in Sections)
            {
                // The seed depends only on the level seed and the section start, e.g. seed 100
                // with start 12 gives 112, so each section fills the same way every time.
                UnityEngine.Random.seed = seed + section.LogicalStartPosition;
                section.Fill(gameplayLayout, genericGraphicsLayout);
                if (LevelGenerator.ShouldPauseGenerating())
                {
                    yield return null;
                }
            }

            StreetGraphicsManager.Instance.PlaceGraphics(genericGraphicsLayout, this);
        }

        public void AddSection(Section section)
        {
            Section lastSection = null;
            if (Sections.Count > 0)
            {
               lastSection = Sections[Sections.Count-1];
            }
            Sections.Add(section);
            // Initialized after being appended, receiving the previous section, or null for the
            // first one.
            section.InitializeSection(lastSection);
        }

        public Section GetSectionForLogicalPosition(int logicalPosition)
        {
            for (int i = 0; i < Sections.Count; i++)
            {
                Section section = Sections[i];
                // Half-open range: a section starting at 10 with length 4 covers 10 to 13;
                // zero-length sections never match.
                if (logicalPosition >= section.LogicalStartPosition && section.LogicalStartPosition + section.Length > logicalPosition)
                {
                    return section;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for the last section. A section not in the list gives index -1 and so
        /// returns the first section, if any.
        /// </summary>
        public Section GetNextSection(Section section)
        {
            int index = this.Sections.IndexOf(section);
            if (index + 1 >= this.Sections.Count)
            {
                return null;
            }

            return this.Sections[index + 1];
        }
    }
}
