/*
 * Decides which biome covers each logical position of a level. BuildMap uses fixed single-biome
 * maps for levels 0 and 1 and otherwise calls GenerateRandomBiomeMap. That method draws biomes
 * from the configuration chosen by GetBiomesToUse and lays them out as zones of random length. The
 * result is stored in CurrentBiomeMap. BiomeMap answers lookups by zone start position, and
 * BiomeZone pairs a holder with its start.
 */
using System.Collections.Generic;
using System.Linq;
using _WildCity;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.Procedual
{
    /// <summary>
    /// Lookups assume zone starts rise in array order, which is how GenerateRandomBiomeMap builds
    /// them.
    /// </summary>
    public struct BiomeMap
    {
        private readonly BiomeZone[] _biomes;

        public BiomeMap(BiomeZone[] biomes)
        {
            _biomes = biomes;
        }

        public override string ToString()
        {
            string debugString = "Biomes: \n";
            if (_biomes == null || _biomes.Length == 0)
                return "No Biomes";
            
            foreach (BiomeZone biomeZone in _biomes)
            {
                debugString += string.Format("Biome Type: {0}, from {1}  \n", biomeZone.Holder, biomeZone.StartPosition);
            }

            return debugString;
        }

        /// <summary>
        /// Returns the holder of the last zone starting at or before the position, and falls back
        /// to the final zone when every start lies after it. With starts 0, 120 and 250, position
        /// 130 maps to the second zone.
        /// </summary>
        public BiomeHolder GetForPosition(int logicalPosition)
        {
            BiomeZone selectedBiome = _biomes.LastOrDefault(b => b.StartPosition <= logicalPosition);
            if (selectedBiome != null)
                return selectedBiome.Holder;
            
            return _biomes[_biomes.Length - 1].Holder;
        }

        /// <summary>
        /// Gives the absolute distance to the nearest zone start on either side; with starts 0, 120
        /// and 250, position 200 gives 50.
        /// </summary>
        public int GetDistanceToClosestBiomeSwitch(int logicalPosition)
        {
            int closestDistance = int.MaxValue;
            for (var i = 0; i < _biomes.Length; i++)
            {
                int dist = Mathf.Abs(_biomes[i].StartPosition - logicalPosition);
                closestDistance = Mathf.Min(closestDistance, dist);
            }

            return closestDistance;
        }
    }

    public class BiomeZone
    {
        public readonly int StartPosition;
        public readonly BiomeHolder Holder;

        public BiomeZone(BiomeHolder holder, int startPosition)
        {
            Holder = holder;
            StartPosition = startPosition;
        }
    }
    
    public class BiomeGenerator : ScriptableSingleton<BiomeGenerator>
    {
        [SerializeField]
        [Expandable(false)]
        private BiomeHolder _zooBiomeHolder;

        [SerializeField]
        [Expandable(false)]
        private BiomeHolder _level2BiomeHolder;
        

        [SerializeField]
        [Expandable(false)]
        private BiomeHolder _cityBiomeHolder;

        [System.Serializable]
        private class BiomeCollection
        {
            [SerializeField]
            public List<BiomeHolder> _biomes = new List<BiomeHolder>();

            public override string ToString()
            {
                string result = string.Empty;
                foreach (BiomeHolder biomeHolder in _biomes)
                {
                    if (biomeHolder != null)
                        result += biomeHolder.name + " ";
                    else
                        result += "NULL ";
                }

                return result;
            }
        }

        [SerializeField]
        private List<BiomeCollection> _biomeConfigurations;

        [SerializeField]
        private BiomeHolder _debugBiomeHolder;

        /// <summary>
        /// Configuration index from which levels past the end of the list start wrapping.
        /// </summary>
        [SerializeField]
        private int _loopForm = 5;

        /// <summary>
        /// Each generated zone's length is drawn from this range, with a floor of 1.
        /// </summary>
        [SerializeField]
        [RangeValue(1, 500)]
        private AdvancedInspector.RangeInt _biomeLength;

        [ReadOnly]
        public BiomeMap CurrentBiomeMap;

        /// <summary>
        /// Single zones start at int.MinValue so they cover every position. Level 1 calls the
        /// tutorial check but ignores its result. Later levels put the city biome first whenever
        /// that check returns non-null.
        /// </summary>
        public BiomeMap BuildMap(ProcedualLevelParameters parameters)
        {
            if (parameters.LevelNumber == 0)
            {
                CurrentBiomeMap = new BiomeMap(new BiomeZone[]
                {
                    new BiomeZone(_zooBiomeHolder, int.MinValue)
                });
            }
            else if (parameters.LevelNumber == 1)
            {
                Singleton<TutorialManager>.Instance.CheckPowerupTutorial();
                CurrentBiomeMap = new BiomeMap(new BiomeZone[]
                {
                    new BiomeZone(_level2BiomeHolder, int.MinValue)
                });
            }
            else
            {
                CurrentBiomeMap = GenerateRandomBiomeMap(parameters, Singleton<TutorialManager>.Instance.CheckPowerupTutorial() != null);
            }

            return CurrentBiomeMap;
        }

        /// <summary>
        /// An empty configuration falls back to the zoo biome, and a one-biome configuration gives
        /// a single zone; both start at −100. Otherwise zones start at 0, and each next start adds
        /// a random length until the level length is reached. For length 300 with draws of 120 and
        /// 130, the starts are 0, 120 and 250. A null draw ends the layout early.
        /// </summary>
        private BiomeMap GenerateRandomBiomeMap(ProcedualLevelParameters parameters, bool requirePowerupTutorialBiome)
        {
            List<BiomeHolder> availableBiomes = GetBiomesToUse(parameters.LevelNumber);
            RandomBucket<BiomeHolder> biomeBucket = new RandomBucket<BiomeHolder>(3, true, availableBiomes);

            if (availableBiomes.Count == 0)
            {
                return new BiomeMap(new BiomeZone[]
                {
                    new BiomeZone(_zooBiomeHolder, -100)
                });
            }

            if (availableBiomes.Count == 1)
            {
                return new BiomeMap(new BiomeZone[]
                {
                    new BiomeZone(biomeBucket.Next, -100)
                });
            }

            List<BiomeZone> zones = new List<BiomeZone>();
            int start = 0;
            int levelLength = DifficultyManager.GetLevelLengthForLevel(parameters.LevelNumber);
            while (start < levelLength)
            {
                BiomeHolder next = biomeBucket.Next;
                // Only the first zone is swapped for the city biome, and the bucket draw is still
                // used up.
                if (start == 0 && requirePowerupTutorialBiome)
                    next = _cityBiomeHolder;

                if (next == null)
                    break;
                
                zones.Add(new BiomeZone(next, start));
                start += Mathf.Max(1, UnityUtils.RandomBetween(_biomeLength, true));
            }

            return new BiomeMap(zones.ToArray());
        }

        /// <summary>
        /// Level 6 always uses only the city biome. Otherwise the index is (level + 1) / 5, so
        /// levels 0–3 use entry 0 and levels 4–8 use entry 1. Past the end of the list, indices
        /// wrap over the entries from _loopForm onward: with 8 entries and _loopForm 5, index 9
        /// becomes (9 − 5) % 3 + 5 = 6. This wrap needs more entries than _loopForm. Callers
        /// receive the configuration's own list.
        /// </summary>
        public List<BiomeHolder> GetBiomesToUse(int levelNumber)
        {
            if (levelNumber == 6)
            {
                return new List<BiomeHolder>()
                {
                    _cityBiomeHolder
                };
            }
            int i = GetBiomeNumber(levelNumber);
            if (i < _biomeConfigurations.Count)
                return _biomeConfigurations[i]._biomes;

            i -= _loopForm;
            i = i % (_biomeConfigurations.Count - _loopForm);
            return _biomeConfigurations[i + _loopForm]._biomes;
        }

        /// <summary>
        /// Each biome type sets bit 1 &lt;&lt; type, so types 0 and 2 give 0b101. Level 6 is read
        /// as level 5, so its flags come from that configuration and not from the city-only list.
        /// </summary>
        public BiomeTypeFlags GetBiomeFlagsForLevel(int levelNumber)
        {
            BiomeTypeFlags resultFlags = BiomeTypeFlags.None;

            if (levelNumber == 6)
                levelNumber = 5;

            List<BiomeHolder> availableBiomes = GetBiomesToUse(levelNumber);
            for (int i = 0; i < availableBiomes.Count; i++)
            {
                resultFlags |= (BiomeTypeFlags)(1 << (int)availableBiomes[i].BiomeType);
            }

            return resultFlags;
        }

        /// <summary>
        /// Integer division groups levels in fives, offset by one.
        /// </summary>
        public int GetBiomeNumber(int levelNumber)
        {
            return (levelNumber + 1) / 5;
        }
    }
}
