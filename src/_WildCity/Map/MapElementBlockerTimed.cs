/*
 * A tile that alternates on timers between a walkable safe state and a blocking state, and shakes
 * as a warning before it blocks. Callbacks registered five rows ahead of and behind its position
 * spawn both pooled models and hook Update into the shared update helper, then undo this. Update
 * counts the timer down and shakes the safe model, or its ShakeMarker child, during the last
 * shakeTime seconds of the safe phase. It then flips the state and shows the matching model. The
 * flip into blocking waits while the player stands on the tile. The reported collision type
 * switches between Blocker and Trigger with the state.
 */
using System;
using AdvancedInspector;
using PathologicalGames;
using THUtils.Scripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _WildCity.Map
{
    public class MapElementBlockerTimed : MapElement, ICollisionObject
    {
        readonly GameObject _blockingObjectPrefab;
        readonly GameObject _safeObjectPrefab;
        readonly float _safeTime;
        readonly float _blockTime;
        readonly float _shakeTime;
        readonly RangeFloat _shakeStrength;

        bool _blocking;
        bool _playerOnMe;
        bool _updating;
        GameObject _blockingObject;
        GameObject _safeObject;
        Transform _shakeObject;
        float _switchTimeLeft;
        bool _shake;
        float _nextShake;
        float _currentShakeTime;
        Vector3 _shakeOffset;
        Vector3 _currentShakeOffset;

        public MapElementBlockerTimed(GameObject blockingObjectPrefab,
            GameObject safeObjectPrefab,
            float safeTime,
            float blockTime,
            float shakeTime,
            RangeFloat shakeStrength)
        {
            _blockingObjectPrefab = blockingObjectPrefab;
            _safeObjectPrefab = safeObjectPrefab;
            _safeTime = safeTime;
            _blockTime = blockTime;
            _shakeTime = shakeTime;
            _shakeStrength = shakeStrength;
            // Each instance starts partway through its first safe phase, so neighbouring blockers
            // don't switch together. For example, a safeTime of 4 gives a first switch after 0 to
            // 4 seconds.
            _switchTimeLeft = Random.Range(0, safeTime);

            // the update helper outlives the scene: a level left for another stops updating its timed blockers
            MapManager.Instance.Destroyed += () => UnityUpdateHelper.Instance.OnUpdate -= Update;
        }

        #region CollisionObject

        public CollisionObjectType CollisionObjectType => _blocking ? CollisionObjectType.Blocker : CollisionObjectType.Trigger;

        public bool CollisionObjectEntered(ICollisionObject other)
        {
            if (other.CollisionObjectType == CollisionObjectType.Player)
            {
                _playerOnMe = true;
            }

            return true;
        }

        public void CollisionObjectLeft(ICollisionObject other)
        {
            if (other.CollisionObjectType == CollisionObjectType.Player)
            {
                _playerOnMe = false;
            }
        }

        public void CollisionObjectReachedCenter(ICollisionObject other)
        {
        }

        public void CollisionObjectTryLeft(ICollisionObject other)
        {
        }

        public void FrontEnteredNewTile(Point point)
        {
        }

        #endregion

        public override bool IsWalkable => !_blocking;

        public override void AddDistanceFunctionCalls(Action<int, Action, Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (addStartDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute - 5, SpawnObjects, Edge.Top);
            }

            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 5, DespawnObjects, Edge.Bottom);
            }
        }

        void SpawnObjects()
        {
            // _updating also marks that the objects are spawned, so a repeated start call neither
            // spawns a second pair nor subscribes Update twice.
            if (_updating)
            {
                return;
            }

            SpawnPool pool = PoolManager.Pools["Objects"];
            _blockingObject = pool.Spawn(_blockingObjectPrefab.transform, _worldPosition.AsVector3, Quaternion.identity).gameObject;
            _safeObject = pool.Spawn(_safeObjectPrefab.transform, _worldPosition.AsVector3, Quaternion.identity).gameObject;
            ShakeMarker shakeMarker = _safeObject.GetComponentInChildren<ShakeMarker>();
            // Without a ShakeMarker, the whole safe model shakes.
            _shakeObject = shakeMarker != null ? shakeMarker.transform : _safeObject.transform;
            ShowState();

            UnityUpdateHelper.Instance.OnUpdate += Update;
            _updating = true;
        }

        void DespawnObjects()
        {
            if (!_updating)
            {
                return;
            }

            UnityUpdateHelper.Instance.OnUpdate -= Update;
            _updating = false;

            SpawnPool pool = PoolManager.Pools["Objects"];
            // The shaken transform goes back to the tile centre so the pooled object isn't
            // returned with a leftover offset.
            _shakeObject.position = _worldPosition.AsVector3;
            pool.Despawn(_blockingObject.transform);
            pool.Despawn(_safeObject.transform);
            _blockingObject = null;
            _safeObject = null;
            _shakeObject = null;
        }

        void ShowState()
        {
            // Both models stay spawned, and only the one matching the current state is visible.
            _blockingObject.SetActive(_blocking);
            _safeObject.SetActive(!_blocking);
        }

        void Update()
        {
            _switchTimeLeft -= Time.deltaTime;
            // Shaking starts once per safe phase, when the remaining time falls to shakeTime. For
            // example, safeTime 3 and shakeTime 1 shake for the final second. Setting _nextShake
            // to 0 picks a first target on this same frame.
            if (!_blocking && !_shake && _switchTimeLeft <= _shakeTime)
            {
                _shake = true;
                _nextShake = 0;
            }

            // Leaving the safe state is held off while the player is on the tile. The timer keeps
            // going negative, and the flip happens on the first frame after the player leaves.
            // Blocking always ends on time.
            if (_switchTimeLeft <= 0 && (_blocking || !_playerOnMe))
            {
                _blocking = !_blocking;
                _switchTimeLeft = _blocking ? _blockTime : _safeTime;
                _shake = false;
                _shakeObject.position = _worldPosition.AsVector3;
                ShowState();
            }

            if (_shake)
            {
                _nextShake -= Time.deltaTime;
                if (_nextShake <= 0)
                {
                    // The new target is a random horizontal offset, scaled by a strength drawn
                    // from the configured range. Flattening y can only shorten it.
                    _shakeOffset = Random.insideUnitSphere * Random.Range(_shakeStrength.min, _shakeStrength.max);
                    _shakeOffset.y = 0;

                    // A new target is picked every 0.01 to 0.1 seconds. The lower bound keeps
                    // _currentShakeTime above zero for the division below.
                    _nextShake = Random.Range(0.01f, 0.1f);
                    _currentShakeTime = _nextShake;
                }

                // The lerp factor is the share of the current interval that has passed. For
                // example, an interval of 0.05 with 0.02 left gives 0.6, so the offset eases
                // toward the target rather than jumping.
                _currentShakeOffset = Vector3.Lerp(_currentShakeOffset, _shakeOffset,
                    (_currentShakeTime - _nextShake) / _currentShakeTime);
                _shakeObject.position = _worldPosition.AsVector3 + _currentShakeOffset;
            }
        }
    }
}
