// Stand-in for ProceduralToolkit.RandomE (the ProceduralToolkit asset is not here): random picks, weighted picks,
// shuffles and chances, all drawn from UnityEngine.Random so a run replays from its seed.
using System;
using System.Collections.Generic;

namespace ProceduralToolkit
{
    public static class RandomE
    {
        public static T GetRandom<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0) throw new ArgumentException("GetRandom: the list is null or empty.");
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        // An item with a chance proportional to its weight; with no positive weight at all, the first item.
        public static T GetRandom<T>(this IList<T> list, IList<float> weights)
        {
            if (list == null || list.Count == 0) throw new ArgumentException("GetRandom: the list is null or empty.");
            if (weights == null || weights.Count != list.Count) throw new ArgumentException("GetRandom: one weight per item is needed.");
            float total = 0f;
            foreach (var w in weights) if (w > 0f) total += w;
            if (total <= 0f) return list[0];
            float pick = UnityEngine.Random.value * total, sum = 0f;
            int last = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (weights[i] <= 0f) continue;
                sum += weights[i];
                last = i;
                if (pick < sum) return list[i];
            }
            return list[last];
        }

        public static T GetRandomOrNull<T>(this IList<T> list) where T : class
        {
            return list == null || list.Count == 0 ? null : list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        // True with the given probability (0..1).
        public static bool Chance(float percent) { return UnityEngine.Random.value < percent; }
    }
}
