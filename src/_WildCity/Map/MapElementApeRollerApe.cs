/*
 * A tile that can't be walked on and shows a pooled ape model only between two registered rows.
 * Through the given callback it registers SpawnApe one logical row before its own position against
 * the top edge, and DespawnApe one row after against the bottom edge. The prefab and yaw come from
 * the two setters and must be set before the spawn callback fires. The Push and Receive triggers
 * go to the spawned model's animator.
 */
using System;
using PathologicalGames;
using UnityEngine;

namespace _WildCity.Map
{
    public class MapElementApeRollerApe : MapElement, IPrefabSpawnable
    {
        GameObject _prefab;
        GameObject _apeInstance;
        Animator _animator;
        int _rotation;

        public override bool IsWalkable => false;

        public override void AddDistanceFunctionCalls(Action<int, Action, Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (addStartDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute - 1, SpawnApe, Edge.Top);
            }

            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 1, DespawnApe, Edge.Bottom);
            }
        }

        void SpawnApe()
        {
            // Repeated start calls don't spawn a second ape. Nothing spawns while no prefab has
            // been set.
            if (_apeInstance != null || _prefab == null)
            {
                return;
            }

            _apeInstance = PoolManager.Pools["Objects"].Spawn(_prefab.transform, _worldPosition.AsVector3, Quaternion.Euler(0, _rotation, 0))
                .gameObject;
            // The animator is found once per spawn and cleared on despawn, so AnimPush and
            // AnimReceive do nothing while no ape is out.
            _animator = _apeInstance.GetComponentInChildren<Animator>();
        }

        void DespawnApe()
        {
            if (_apeInstance != null)
            {
                PoolManager.Pools["Objects"].Despawn(_apeInstance.transform);
                _apeInstance = null;
                _animator = null;
            }
        }

        public void SetPrefab(GameObject prefab, AudioClip sound, Procedual.SectionDirection direction)
        {
            _prefab = prefab;
        }

        public void SetRotationOffsetAbsolute(int rotation)
        {
            _rotation = rotation;
        }

        public void AnimPush()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Push");
            }
        }

        public void AnimReceive()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Receive");
            }
        }
    }
}
