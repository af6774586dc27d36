/*
 * A map tile that can carry a stack of elements on top of it, the collision objects currently on
 * it and optional keyed modifiers. Its logical position drives activation: it registers an
 * activate call one position before itself and a deactivate call one position after. Objects
 * entering, leaving, trying to leave or reaching the centre notify the others already on the tile.
 * When the base element is removed from its stack, the next element up inherits its collision
 * objects and modifiers.
 */
using System;
using System.Collections.Generic;

namespace _WildCity.Map
{
    public abstract class MapElement
    {
        protected Point _worldPosition;
        protected int _logicalPositionAbsolute;

        readonly List<ICollisionObject> _collisionObjectsOnMe = new List<ICollisionObject>();
        /// <summary>
        /// Created only when the first modifier is added.
        /// </summary>
        Dictionary<MapElementModifier, object> _modifiers;
        /// <summary>
        /// Next element up; the links form a singly linked stack starting at the base.
        /// </summary>
        MapElement _onTop;

        public virtual bool IsWalkable
        {
            get { return true; }
        }

        public bool IsActive { get; private set; }

        public MapElement TopMost
        {
            get
            {
                var element = this;
                // Follows the links upward until an element has nothing on top.
                while (element._onTop != null)
                {
                    element = element._onTop;
                }

                return element;
            }
        }

        /// <summary>
        /// Returns the live list, so callers' changes affect this tile.
        /// </summary>
        public List<ICollisionObject> CollisionObjectsOnMe
        {
            get { return _collisionObjectsOnMe; }
        }

        public int ModifierCount
        {
            get { return _modifiers == null ? 0 : _modifiers.Count; }
        }

        public virtual void SetPositions(Point worldPos, int logicalPos)
        {
            _worldPosition = worldPos;
            _logicalPositionAbsolute = logicalPos;
        }

        protected virtual bool ActivatesInView
        {
            get { return true; }
        }

        public virtual void AddDistanceFunctionCalls(Action<int, Action, Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (!ActivatesInView)
            {
                return;
            }

            if (addStartDistanceFunction)
            {
                // Example: logical position 10 registers Activate at 9 on the Top edge and
                // Deactivate at 11 on the Bottom edge.
                addFunction(_logicalPositionAbsolute - 1, Activate, Edge.Top);
            }

            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 1, Deactivate, Edge.Bottom);
            }
        }

        public virtual void Activate()
        {
            IsActive = true;
        }

        protected virtual void Deactivate()
        {
            IsActive = false;
        }

        public void PutOnTop(MapElement element)
        {
            // The element goes on the current top of the stack, not directly above this element.
            TopMost._onTop = element;
        }

        public MapElement RemoveFromStack(MapElement element)
        {
            // Removing the base element makes the next one up the new base and returns it; null
            // means the stack is now empty.
            if (element == this)
            {
                var newBase = _onTop;
                _onTop = null;
                if (newBase != null)
                {
                    // Objects are appended without a duplicate check. Modifiers go through
                    // AddModifier, so equal keys overwrite the new base's values.
                    newBase._collisionObjectsOnMe.AddRange(_collisionObjectsOnMe);
                    if (_modifiers != null)
                    {
                        foreach (var modifier in _modifiers)
                        {
                            newBase.AddModifier(modifier.Key, modifier.Value);
                        }
                    }
                }

                _collisionObjectsOnMe.Clear();
                return newBase;
            }

            // Otherwise the element is unlinked and the elements above it are joined to the one
            // below; an element not in the stack leaves it unchanged.
            for (var below = this; below._onTop != null; below = below._onTop)
            {
                if (below._onTop == element)
                {
                    below._onTop = element._onTop;
                    element._onTop = null;
                    break;
                }
            }

            return this;
        }

        public void AddModifier(MapElementModifier modifier, object value)
        {
            if (_modifiers == null)
            {
                _modifiers = new Dictionary<MapElementModifier, object>();
            }

            // Adding an existing modifier replaces its value.
            _modifiers[modifier] = value;
        }

        public bool ContainsModifier(MapElementModifier modifier, out object value)
        {
            value = null;
            // On a miss, value stays null and the result is false.
            return _modifiers != null && _modifiers.TryGetValue(modifier, out value);
        }

        public int GetPositionHash()
        {
            // The hash depends only on the world position.
            return _worldPosition.GetHashCode();
        }

        #region Collisions on this tile

        public void CollisionObjectEnter(ICollisionObject collisionObject)
        {
            // An object already on the tile is not announced again.
            if (_collisionObjectsOnMe.Contains(collisionObject))
            {
                return;
            }

            // A snapshot of the others is taken before adding. Example: A and B are on the tile
            // and C enters; A is told of C and, if A returns true, C is told of A; then the same
            // happens for B.
            var others = _collisionObjectsOnMe.ToArray();
            _collisionObjectsOnMe.Add(collisionObject);

            for (var i = 0; i < others.Length; i++)
            {
                // an earlier meeting may have taken either of them off this tile
                if (!_collisionObjectsOnMe.Contains(collisionObject))
                {
                    return;
                }

                var other = others[i];
                if (!_collisionObjectsOnMe.Contains(other))
                {
                    continue;
                }

                if (other.CollisionObjectEntered(collisionObject))
                {
                    collisionObject.CollisionObjectEntered(other);
                }
            }
        }

        public bool CollisionObjectLeave(ICollisionObject collisionObject)
        {
            // An object not on the tile causes no notifications and returns false.
            if (!_collisionObjectsOnMe.Remove(collisionObject))
            {
                return false;
            }

            // The snapshot is taken after removal, and both sides of each pair are told.
            var others = _collisionObjectsOnMe.ToArray();
            for (var i = 0; i < others.Length; i++)
            {
                others[i].CollisionObjectLeft(collisionObject);
                collisionObject.CollisionObjectLeft(others[i]);
            }

            return true;
        }

        public void CollisionObjectTryLeave(ICollisionObject collisionObject)
        {
            var others = _collisionObjectsOnMe.ToArray();
            for (var i = 0; i < others.Length; i++)
            {
                // The moving object itself is excluded, and it is not notified in return.
                if (others[i] != collisionObject)
                {
                    others[i].CollisionObjectTryLeft(collisionObject);
                }
            }
        }

        public void CollisionObjectReachCenter(ICollisionObject collisionObject)
        {
            var others = _collisionObjectsOnMe.ToArray();
            for (var i = 0; i < others.Length; i++)
            {
                if (others[i] != collisionObject)
                {
                    others[i].CollisionObjectReachedCenter(collisionObject);
                }
            }
        }

        #endregion
    }
}
