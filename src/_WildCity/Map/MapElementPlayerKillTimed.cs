/*
 * Runs a walkable hazard that switches between a safe and a dangerous model on timers. It kills
 * the player who is on it while it is dangerous. Activate, five logical positions ahead, spawns
 * both models, shows the safe one and hooks Update and Deactivate onto UnityUpdateHelper and
 * MapManager.Destroyed. Deactivate, five positions past, removes both hooks and despawns the
 * models. The collision callbacks only track whether the player is on the tile. Update counts
 * down, shakes the safe model shortly before it turns dangerous and flips the state when the timer
 * runs out.
 */
using System;
using AdvancedInspector;
using PathologicalGames;
using UnityEngine;
using THUtils;
using THUtils.Scripts;
using Random = UnityEngine.Random;

namespace _WildCity.Map
{
    public class MapElementPlayerKillTimed : MapElement, ICollisionObject
    {
        bool _dangerous;
        private bool _playerOnMe;
        GameObject _dangerousObject;
        GameObject _safeObject;
        GameObject _dangerousObjectPrefab;
        GameObject _safeObjectPrefab;
        float _safeTime;
        float _dangerousTime;
        float _shakeTime;
        bool _shake;
        float _nextShake;
        Vector3 _shakeOffset;
        float _currentShakeTime;
        Vector3 _currentShakeOffset;
        /// <summary>
        /// Seconds left in the current phase, whether safe or dangerous.
        /// </summary>
        float _switchTimeLeft;
        Transform _shakeObject;
        KillReason _killReason;

        RangeFloat _shakeStrength = new RangeFloat(0.1f, 0.5f);

        public MapElementPlayerKillTimed(GameObject dangerousObjectPrefab,
            GameObject safeObjectPrefab,
            float safeTime,
            float dangerousTime,
            float shakeTime,
            RangeFloat shakeStrength,
            KillReason killReason)
        {
            _dangerousObjectPrefab = dangerousObjectPrefab;
            _safeObjectPrefab = safeObjectPrefab;
            _safeTime = safeTime;
            _dangerousTime = dangerousTime;
            _shakeTime = shakeTime;
            _shakeStrength = shakeStrength;
            // The element starts safe with a random part of its first safe phase already used; for
            // example, safeTime 3 gives 0 to 3 seconds before the first switch.
            _switchTimeLeft = UnityEngine.Random.Range(0, safeTime);
            _killReason = killReason;
        }

        #region CollisionObject

        //The player drove against on Collider (this collider, a coin, a powerup or an enemy)
        public CollisionObjectType CollisionObjectType => CollisionObjectType.StaticEnemy;

        public bool CollisionObjectEntered(ICollisionObject other)
        {
            //Player driving on me
            if (other.CollisionObjectType == CollisionObjectType.Player)
            {
                if (_dangerous)
                {
                    // Entering while dangerous kills at once. Entering while safe only marks the
                    // player as present, so a later switch to dangerous kills too.
                    Player.Instance.Die(_killReason, DeathAnims.Generic);
                }

                _playerOnMe = true;
                
            }

            return true;
        }

        public void CollisionObjectLeft(ICollisionObject other)
        {
            //When the player leaves me i can explode again under him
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

        public override bool IsWalkable => true;
        public bool Dangerous => _dangerous;

        public override void AddDistanceFunctionCalls(Action<int, Action, Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (addStartDistanceFunction)
            {
                // The window is wider than the collectables' one position each side, so the timer
                // is already running before the player arrives.
                addFunction(_logicalPositionAbsolute - 5, Activate, Edge.Top);
            }

            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 5, Deactivate, Edge.Bottom);
            }
        }

        void Deactivate()
        {
            UnityUpdateHelper.Instance.OnUpdate -= Update;
            MapManager.Instance.Destroyed -= Deactivate;
            PoolManager.Pools["Objects"].Despawn(_dangerousObject.transform);
            PoolManager.Pools["Objects"].Despawn(_safeObject.transform);
        }

        void Activate()
        {
            _dangerousObject = PoolManager.Pools["Objects"].Spawn(_dangerousObjectPrefab.transform,
                _worldPosition.AsVector3, Quaternion.identity).gameObject;
            _safeObject = PoolManager.Pools["Objects"].Spawn(_safeObjectPrefab.transform, _worldPosition.AsVector3,
                Quaternion.identity).gameObject;
            _shakeObject = _safeObject.GetComponentInChildren<ShakeMarker>().transform;
            _dangerousObject.SetActive(false);
            _safeObject.SetActive(true);
            UnityUpdateHelper.Instance.OnUpdate += Update;
            MapManager.Instance.Destroyed += Deactivate;
        }

        void Update()
        {
            _switchTimeLeft -= Time.deltaTime;
            // Shaking starts once per safe phase, when the time left drops to _shakeTime; for
            // example, safeTime 3 and shakeTime 1 start it after about 2 seconds. Resetting
            // _nextShake to 0 picks the first offset this same frame.
            if (!_dangerous&&_switchTimeLeft<=_shakeTime && !_shake)
            {
                //shake
                _shake = true;
                _nextShake = 0;
            }
            if (_switchTimeLeft <= 0)
            {
                //switch
                _dangerous = !_dangerous;
                _safeObject.SetActive(!_dangerous);
                _dangerousObject.SetActive(_dangerous);
                // The new phase length replaces the timer outright, so a negative overshoot is
                // dropped. Stopping the shake and recentring the model keeps the switched state
                // still.
                _switchTimeLeft = _dangerous ? _dangerousTime : _safeTime;
                _shake = false;
                _shakeObject.transform.position = _worldPosition.AsVector3;
                // Catches a player already standing on the tile, because entering it earlier only
                // killed when it was dangerous then.
                if (_dangerous && _playerOnMe)
                {
                    Player.Instance.Die(_killReason, DeathAnims.Generic);
                }
            }

            if (_shake)
            {
                _nextShake -= Time.deltaTime;
                if (_nextShake <= 0)
                {
                    //do shake
                    _shakeOffset = Random.insideUnitSphere * Random.Range(_shakeStrength.min, _shakeStrength.max);
                    _shakeOffset.y = 0;

                    _nextShake = Random.Range(0.01f, 0.1f);
                    _currentShakeTime = _nextShake;
                }

                // The fraction rises from 0 toward 1 as _nextShake counts down; for example, an
                // interval of 0.05 after 0.02 seconds gives 0.4. Each frame lerps from the current
                // offset, so the model eases toward the target.
                _currentShakeOffset = Vector3.Lerp(_currentShakeOffset, _shakeOffset,
                    (_currentShakeTime - _nextShake) / _currentShakeTime);
                _shakeObject.transform.position = _worldPosition.AsVector3 + _currentShakeOffset;
            }
        }
    }
}
