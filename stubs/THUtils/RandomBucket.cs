// Stand-in for THUtils.RandomBucket (the studio's library is not here): a shuffle bag drawn with UnityEngine.Random,
// so a level built from the same seed draws the same values.
using System.Collections.Generic;

namespace THUtils
{
    // The bucket holds bucketAmount copies of each distinct value; Next takes one at random out of it. When fewer
    // items are left than there are distinct values (so some value could no longer come), a new set of copies is
    // put in: with keepOldItems the items still left stay in the bucket (over time every copy is drawn), without
    // they are thrown away first. No values: Next is default(T).
    public class RandomBucket<T>
    {
        readonly List<T> _distinct;
        readonly int _bucketAmount;
        readonly bool _keepOldItems;
        readonly List<T> _bucket = new List<T>();

        public RandomBucket(int bucketAmount, bool keepOldItems, IList<T> distinctValues)
        {
            _bucketAmount = bucketAmount < 1 ? 1 : bucketAmount;
            _keepOldItems = keepOldItems;
            _distinct = new List<T>(distinctValues);
        }

        public T Next
        {
            get
            {
                if (_distinct.Count == 0) return default(T);
                if (_bucket.Count < _distinct.Count)
                {
                    if (!_keepOldItems) _bucket.Clear();
                    for (int i = 0; i < _bucketAmount; i++) _bucket.AddRange(_distinct);
                }
                int index = UnityEngine.Random.Range(0, _bucket.Count);
                T item = _bucket[index];
                _bucket.RemoveAt(index);
                return item;
            }
        }
    }
}
