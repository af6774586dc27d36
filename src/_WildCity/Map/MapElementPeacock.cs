/*
 * Places a walkable peacock model, spawned from the "Objects" pool one logical position before its
 * tile and despawned one after it. The model is turned about y by the offset from
 * SetRotationOffset, which must be set before Activate. The Animator found among the spawned
 * children is driven through TriggerPreSpawn and TriggerSpawn. Both triggers do nothing until a
 * model has been spawned.
 */
using System;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace _WildCity.Map
{
    public class MapElementPeacock : MapElement, IPrefabSpawnable
    {
        private GameObject _prefab;
        GameObject _peacockInstance;
        Animator _animator;
        /// <summary>
        /// Degrees about the y axis, applied only when the model is spawned.
        /// </summary>
        int _rotationOffset;

        public MapElementPeacock()
        {
   
        }
        
   

        public override bool IsWalkable => true;

       

        public override void AddDistanceFunctionCalls(Action<int, Action,Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (addStartDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute - 1, Activate,Edge.Top);
            }

            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 1, Deactivate,Edge.Bottom);
            }
        }

        void Deactivate()
        {
            Despawn();
        }

        void Despawn()
        {
            // Only the model reference is cleared here; _animator keeps pointing at the pooled
            // instance's Animator after despawning.
            if (_peacockInstance != null)
            {
                PoolManager.Pools["Objects"].Despawn(_peacockInstance.transform);
                _peacockInstance = null;
            }
        }

        void Activate()
        {
            _peacockInstance = PoolManager.Pools["Objects"].Spawn(_prefab.transform, _worldPosition.AsVector3, Quaternion.Euler(0,_rotationOffset,0))
                .gameObject;

            _animator = _peacockInstance.GetComponentInChildren<Animator>();
        }


        public void TriggerPreSpawn()
        {
            if (_animator != null)
            {
                // Clearing a pending Spawn trigger first means PreSpawn is not followed at once by
                // a Spawn set earlier.
                _animator.ResetTrigger("Spawn");
                _animator.SetTrigger("PreSpawn");
            }
        }

        public void TriggerSpawn()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Spawn");
            }
        }

        public void SetRotationOffset(int offset)
        {
            _rotationOffset = offset;
        }

        /// <summary>
        /// Only the prefab is kept. The sound and direction are ignored, and rotation comes from
        /// SetRotationOffset instead.
        /// </summary>
        public void SetPrefab(GameObject prefab, AudioClip collectionSound, Procedual.SectionDirection direction)
        {
            _prefab = prefab;
        }
    }
}
