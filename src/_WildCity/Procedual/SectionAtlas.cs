/*
 * Keeps the static catalogue of section assets loaded from Resources and picks the next section
 * for level generation. Initialize must run before GetSection, Reset, HasAnySection or
 * GetLevelCompatibleSections, because it builds the pool they read. It loads assets once and files
 * code-only sections in a per-type lookup; on every call it rebuilds the spawnable pool, filtered
 * by level number and difficulty. GetSection serves the debug queue first, then a blocker fill on
 * the last level unit, then a weighted random pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using ProceduralToolkit;
using UnityEngine;

namespace _WildCity.Procedual
{
    public static class SectionAtlas
    {
        /// <summary>
        /// Code sections keyed by concrete type; Dictionary.Add throws if two CodeSection assets
        /// share a type, so there is one asset per type.
        /// </summary>
        private static Dictionary<Type, Section> _codeHolders = new Dictionary<Type, Section>();
        /// <summary>
        /// Pool built on the first Initialize: all loaded assets minus DontUse and code sections,
        /// or the override list if one was passed on that call.
        /// </summary>
        private static List<Section> _spawnableHoldersOriginal;
        /// <summary>
        /// Working copy of the original pool, rebuilt and level-filtered on each Initialize.
        /// </summary>
        private static List<Section> _spawnableHolders;
        private static bool _initialized;
        /// <summary>
        /// Non-null only when the first Initialize received debug sections; these are served in
        /// order before any random pick.
        /// </summary>
        private static Queue<Section> _debugSectionsToSpawn;
        private static bool _debugSectionsFillWithRandom;
        private static Dictionary<Section, float> _originalProbabilities = new Dictionary<Section, float>();

        public static Section GetSection()
        {
            if (SectionMap.ContinuousParameters.EmptyLevel)
            {
                return ScriptableObject.CreateInstance<SpaceSection>();
            }

            // When the debug queue runs dry, null ends generation unless random filling was
            // requested; in that case control falls through to the normal picks.
            if (_debugSectionsToSpawn != null)
            {
                if (_debugSectionsToSpawn.Count > 0)
                {
                    return _debugSectionsToSpawn.Dequeue();
                }
                if (_debugSectionsFillWithRandom == false)
                {
                    return null;
                }
            }

            // The generator sets LevelLengthLeft to LevelLength minus position minus 3; e.g.
            // LevelLength 50 at position 46 gives 1, so a blocker fill is returned.
            if (SectionMap.ContinuousParameters.LevelLengthLeft == 1)
            {
                return GetCodeSectionByType<BlockerFillSection>();
            }

            bool _;
            return GetPlacableSectionFromList(_spawnableHolders, out _);
        }

        /// <summary>
        /// Filters by IsCompatible, then draws with weight Probability times
        /// ProbabilityMultiplicator. If nothing fits, an error is logged, a blocker fill becomes
        /// the only candidate and foundSection is false. Example: two sections weighted 1 and 1,
        /// first one picked. Its multiplier halves to 0.5, then every listed section lerps 10%
        /// toward 1. The picked one ends at 0.55 and the other stays at 1.
        /// </summary>
        public static Section GetPlacableSectionFromList(List<Section> sections, out bool foundSection)
        {
            List<Section> possibleSections = sections.Where((h)=> h.IsCompatible(SectionMap.ContinuousParameters)).ToList();

            if (possibleSections.Count == 0)
            {
                Debug.LogError("No compatible section found!");
                possibleSections.Add(GetCodeSectionByType<BlockerFillSection>());
                foundSection = false;
            }
            else
            {
                foundSection = true;
            }

            List<float> mapped = possibleSections.Select(o=>o.Probability * o.ProbabilityMultiplicator ).ToList();
            Section random = ProceduralToolkit.RandomE.GetRandom(possibleSections, mapped);
            random.ProbabilityMultiplicator *= 0.5f;

            for (var index = 0; index < sections.Count; index++)
            {
                var section = sections[index];
                section.ProbabilityMultiplicator = Mathf.Lerp(section.ProbabilityMultiplicator, 1, 0.1f);
            }
            return random;
        }
        
        /// <summary>
        /// Sets every pooled multiplier back to 1, undoing the halving and drift from earlier
        /// picks; the pool must already exist.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < _spawnableHolders.Count; i++)
            {
                Section section = _spawnableHolders[i];
                section.ProbabilityMultiplicator = 1;
            }
        }

        /// <summary>
        /// Returns the loaded code-section asset for T, or a fresh runtime instance of T when none
        /// was loaded; the generator instantiates the result before adding it to a map.
        /// </summary>
        public static T GetCodeSectionByType<T>() where T : Section
        {
            Section section;
            _codeHolders.TryGetValue(typeof(T), out section);
            T t = section as T;
            if (t == null)
            {
                t = ScriptableObject.CreateInstance<T>();
            }

            return t;
        }

        /// <summary>
        /// Unlike the generic overload, returns null both for a null type and for a type with no
        /// loaded code section; AddRequiredSection checks for that null.
        /// </summary>
        public static Section GetCodeSectionByType(Type type)
        {
            if (type == null)
            {
                return null;
            }

            Section section;
            _codeHolders.TryGetValue(type, out section);
            return section;
        }

        /// <summary>
        /// The one-time branch runs only on the first call, so debug sections and override holders
        /// passed later are ignored. The debug fill flag and the level filter apply on every call.
        /// </summary>
        public static void Initialize(List<Section> spawnableHolders = null, List<Section> debugSections = null,
            bool debugSectionsFillWithRandom = false)
        {
            _debugSectionsFillWithRandom = debugSectionsFillWithRandom;
            bool hasOverridesHolders = spawnableHolders != null && spawnableHolders.Count > 0;
            if (_initialized == false)
            {
                if (debugSections != null && debugSections.Count > 0)
                {
                    _debugSectionsToSpawn = new Queue<Section>(debugSections);
                }

                _initialized = true;
                List<Section> allSections = new List<Section>(Resources.LoadAll<Section>("Sections"));
                foreach (Section section in allSections)
                {
                    if (section.CodeSection)
                    {
                        _codeHolders.Add(section.GetType(), section);
                    }
                }


                _spawnableHoldersOriginal = new List<Section>(allSections);
                for (int i = 0; i < _spawnableHoldersOriginal.Count; i++)
                {
                    if (_spawnableHoldersOriginal[i].DontUse || _spawnableHoldersOriginal[i].CodeSection)
                    {
                        // Decrementing i after RemoveAt re-checks the element that slid into the
                        // freed slot.
                        _spawnableHoldersOriginal.RemoveAt(i--);
                    }
                }

                if (spawnableHolders != null && spawnableHolders.Count > 0)
                {
                    _spawnableHoldersOriginal = spawnableHolders;
                }
            }

            _spawnableHolders = new List<Section>(_spawnableHoldersOriginal);


            // Difficulty factor scaled to a percent, e.g. 0.35 becomes 35, to compare with each
            // section's percent bounds.
            float difficultyPercent = DifficultyManager.DifficultyFactor * 100;
            
            if (!hasOverridesHolders)
            {
                // Skipped when overrides were passed. A section with either level bound at 0 or
                // more is filtered only by level. The difficulty percent window applies only when
                // both level bounds are negative.
                _spawnableHolders.RemoveAll((s) =>
                {
                    if (s.AppearAtLevel >= 0 || s.DisappearAtLevel >= 0)
                    {
                        int levelNumber = MapManager.Instance.Parameters.LevelNumber;
                        //add one level for each 4 percent above 100 percent dynamic difficulty.
                        if (DifficultyManager.GetClampedDynamicDifficulty() > 1)
                            levelNumber += (int)((DifficultyManager.GetClampedDynamicDifficulty() - 1) * 25f);
                        
                        // Example: clamped dynamic difficulty 1.2 adds (int)(0.2 * 25) = 5, so
                        // level 3 counts as 8. A section with AppearAtLevel 6 and DisappearAtLevel
                        // 8 is then removed, since 8 >= 8.
                        return (s.AppearAtLevel >= 0 && levelNumber < s.AppearAtLevel) ||
                               (s.DisappearAtLevel >= 0 && levelNumber >= s.DisappearAtLevel);
                    }

                    return difficultyPercent < s.AppearAtDifficultyPercent ||
                           difficultyPercent > s.DisappearAtDifficultyPercent;
                });
            }
            // Logs each pooled section's share of the total base Probability, highest first, and
            // shows group members as shares of their group's sum. E.g. probabilities 3 and 1 print
            // 75% and 25%; the multiplier is printed but not included in the share.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendLine("Current Probabilities:");
            List<Section> probList = new List<Section>(_spawnableHolders);
            probList.Sort((a, b) => b.Probability.CompareTo(a.Probability));
            float sum = probList.Sum(s => s.Probability);
            foreach (Section section in probList)
            {
                stringBuilder.Append(Mathf.RoundToInt(section.Probability / sum * 100));
                stringBuilder.Append("% ");
                stringBuilder.Append(section.name);
                stringBuilder.Append("- multiplicator: ");
                stringBuilder.AppendLine(section.ProbabilityMultiplicator.ToString());
                
                //display sub probabilities
                GroupSection groupSection = section as GroupSection;
                if (groupSection != null)
                {
                    float groupSum = groupSection.PossibleSections.Sum(c => c.Probability);
                    for (var t = 0; t < groupSection.PossibleSections.Count; t++)
                    {
                        Section groupSubSection = groupSection.PossibleSections[t];
                        // The last group member gets the closing tree glyph, the others the
                        // branching one.
                        if (t < groupSection.PossibleSections.Count-1)
                        {
                            stringBuilder.Append("  ┣");
                        }
                        else
                        {
                            stringBuilder.Append("  ┗");
                        }
                        stringBuilder.Append(Mathf.RoundToInt(groupSubSection.Probability / groupSum * 100));
                        stringBuilder.Append("% ");
                        stringBuilder.Append(groupSubSection.name);
                        stringBuilder.Append("- multiplicator: ");
                        stringBuilder.AppendLine(groupSubSection.ProbabilityMultiplicator.ToString());
                    }
                }
            }
            Debug.Log(stringBuilder.ToString());   
        }

        

        /// <summary>
        /// True when any pooled section is in the given list; instantiated copies are different
        /// objects from the pooled assets and don't match.
        /// </summary>
        public static bool HasAnySection(List<Section> sectionsAfterPowerup)
        {
            return _spawnableHolders.Any((sect)=>sectionsAfterPowerup.Contains(sect));
        }

        /// <summary>
        /// Keeps those of the given sections that are in the current pool, in input order.
        /// </summary>
        public static List<Section> GetLevelCompatibleSections(List<Section> sections)
        {
            return sections.Where((s)=>_spawnableHolders.Contains(s)).ToList();
        }
    }
}
