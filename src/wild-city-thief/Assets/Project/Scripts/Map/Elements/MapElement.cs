using System;
using System.Collections.Generic;

namespace _WildCity.Map
{
    /// <summary>
    /// One element on a tile of the GameplayLayout. Elements put on the same tile form a stack on the first one
    /// (TopMost decides walkability); the first one keeps the tile's collision objects and modifiers.
    /// </summary>
    public abstract class MapElement
    {
        protected Point _worldPosition;
        protected int _logicalPositionAbsolute;

        readonly List<ICollisionObject> _collisionObjectsOnMe = new List<ICollisionObject>();
        Dictionary<MapElementModifier, object> _modifiers;
        MapElement _onTop;

        public virtual bool IsWalkable
        {
            get { return true; }
        }

        /// <summary>
        /// Between the camera's top and bottom edge (set by Activate / Deactivate).
        /// </summary>
        public bool IsActive { get; private set; }

        public MapElement TopMost
        {
            get
            {
                var element = this;
                while (element._onTop != null)
                {
                    element = element._onTop;
                }

                return element;
            }
        }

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

        /// <summary>
        /// Whether the element has something to do when its row comes into view and leaves it. Plain tiles have not,
        /// and the layout keeps its camera-edge calls sorted, so thousands of them would only slow it down.
        /// </summary>
        protected virtual bool ActivatesInView
        {
            get { return true; }
        }

        /// <summary>
        /// Registers what the element does when the camera's top edge reaches its row and when the bottom edge has passed it.
        /// </summary>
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
            TopMost._onTop = element;
        }

        /// <summary>
        /// Takes element out of the stack that starts with this element and returns the stack's first element
        /// afterwards (null when the stack is gone). A new first element takes over collision objects and modifiers.
        /// </summary>
        public MapElement RemoveFromStack(MapElement element)
        {
            if (element == this)
            {
                var newBase = _onTop;
                _onTop = null;
                if (newBase != null)
                {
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

            _modifiers[modifier] = value;
        }

        public bool ContainsModifier(MapElementModifier modifier, out object value)
        {
            value = null;
            return _modifiers != null && _modifiers.TryGetValue(modifier, out value);
        }

        public int GetPositionHash()
        {
            return _worldPosition.GetHashCode();
        }

        #region Collisions on this tile

        /// <summary>
        /// collisionObject enters the tile: each object already on it is told first; collisionObject is told about
        /// that object in turn unless the object returned false (it has dealt with the meeting itself).
        /// </summary>
        public void CollisionObjectEnter(ICollisionObject collisionObject)
        {
            if (_collisionObjectsOnMe.Contains(collisionObject))
            {
                return;
            }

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

        /// <summary>
        /// collisionObject leaves the tile: it and each object still on it are told. False if it was not on the tile.
        /// </summary>
        public bool CollisionObjectLeave(ICollisionObject collisionObject)
        {
            if (!_collisionObjectsOnMe.Remove(collisionObject))
            {
                return false;
            }

            var others = _collisionObjectsOnMe.ToArray();
            for (var i = 0; i < others.Length; i++)
            {
                others[i].CollisionObjectLeft(collisionObject);
                collisionObject.CollisionObjectLeft(others[i]);
            }

            return true;
        }

        /// <summary>
        /// collisionObject is about to leave the tile (e.g. the player starts a jump): the others on it are told.
        /// </summary>
        public void CollisionObjectTryLeave(ICollisionObject collisionObject)
        {
            var others = _collisionObjectsOnMe.ToArray();
            for (var i = 0; i < others.Length; i++)
            {
                if (others[i] != collisionObject)
                {
                    others[i].CollisionObjectTryLeft(collisionObject);
                }
            }
        }

        /// <summary>
        /// collisionObject has reached the middle of the tile: the others on it are told.
        /// </summary>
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
