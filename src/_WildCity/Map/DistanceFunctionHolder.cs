/*
 * Pairs an action with the distance at which it runs. Holders sort by distance, and ties are
 * broken by a random number drawn when the holder is created.
 */
using System;

namespace _WildCity.Map
{
    public class DistanceFunctionHolder : IComparable<DistanceFunctionHolder>
    {
        public int Distance;
        public Action Function;
        private int _orderInt;

        public DistanceFunctionHolder(int distance, Action function)
        {
            Distance = distance;
            Function = function;
            // Equal distances therefore sort in a random order that stays fixed for these holders.
            // Only an equal random draw as well compares as 0.
            _orderInt = UnityEngine.Random.Range(0, int.MaxValue);
        }

        public override string ToString()
        {
            // Function.Target is the object the action is bound to, or null for a static method.
            return string.Format("Distance: {0}, Target: {1}", Distance, Function.Target);
        }

        #region IComparable<DistanceFunctionHolder> implementation

        public int CompareTo(DistanceFunctionHolder other)
        {
            var distanceCompare = Distance.CompareTo(other.Distance);
            if(distanceCompare == 0)
            {
                return _orderInt.CompareTo(other._orderInt);
            }
            return distanceCompare;
        }

        #endregion
    }
}
