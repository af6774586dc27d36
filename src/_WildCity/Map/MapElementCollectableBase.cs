/*
 * Base class for walkable collectables that stay visible from one logical position before their
 * tile to one after it, spawned from the "Objects" pool. When the player enters the tile, it plays
 * the collection sound and calls the subclass's OnCollected. It then leaves the collision map,
 * removes itself from MapManager and despawns the model. CollectedExternal does the same removal
 * for other collectors but hands the live model to the caller instead of despawning it. Subclasses
 * customise the element through OnSpawn, OnCollected and InteractWithMagnet.
 */
using System;
using _WildCity.Procedual;
using DG.Tweening;
using PathologicalGames;
using THUtils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace _WildCity.Map
{
    public abstract class MapElementCollectableBase : MapElement, ICollisionObject, IPrefabSpawnable
    {
        GameObject _prefab;
        protected GameObject _spawned;
        AudioClip _collectionSound;

        public override bool IsWalkable => true;

        public CollisionObjectType CollisionObjectType => CollisionObjectType.Coin;

        /// <summary>
        /// Defaults to true; MapElementPowerup overrides it to false.
        /// </summary>
        public virtual bool InteractWithMagnet => true;

        public override void AddDistanceFunctionCalls(System.Action<int, System.Action, Edge> addFunction,
            bool addStartDistanceFunction,
            bool addStopDistanceFunction)
        {
            if (addStartDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute - 1, Activate, Edge.Top);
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
            if (_spawned != null)
            {
                // Completing running tweens, such as a landing jump, lets their OnComplete
                // callbacks run before the pooled object is handed back.
                _spawned.transform.DOKill(true);
                PoolManager.Pools["Objects"].Despawn(_spawned.transform);
                _spawned = null;
            }
        }

        void Activate()
        {
            // _prefab must already be set through SetPrefab. OnSpawn runs after the model is
            // placed at _worldPosition, so subclasses can move or animate it from there.
            _spawned = PoolManager.Pools["Objects"].Spawn(_prefab.transform, _worldPosition.AsVector3, Quaternion.identity)
                .gameObject;

            OnSpawn();
        }

        protected virtual void OnSpawn()
        {
            
        }

        public bool CollisionObjectEntered(ICollisionObject other)
        {
            //Player driving on me
            if (other.CollisionObjectType == CollisionObjectType.Player)
            {
                AudioManager.Instance.PlayEffect(_collectionSound);

                // OnCollected runs before the element leaves the collision map and MapManager, so
                // subclasses can still read _worldPosition and the spawned model.
                OnCollected();

                //remove yourself
                MapManager.Instance.CollisionManualLeave(this, _worldPosition);
                MapManager.Instance.RemoveElement(this, _worldPosition);
                Despawn();
            }

            return true;
        }

        /// <summary>
        /// Collected from other spawner (box, bus or other creature)
        /// </summary>
        /// <returns>The spawned model.</returns>
        public GameObject CollectedExternal(out AudioClip collectSound)
        {
            // The model is captured before the field is cleared. With nothing spawned it returns
            // null, but the sound is still output. The model is not despawned here, so the caller
            // is left holding it.
            var model = _spawned;
            if (_spawned != null)
            {
                MapManager.Instance.CollisionManualLeave(this, _worldPosition);
                MapManager.Instance.RemoveElement(this, _worldPosition);
                _spawned.transform.DOKill(true);
                _spawned = null;
            }

            collectSound = _collectionSound;
            return model;
        }

        protected abstract void OnCollected();

        public void CollisionObjectLeft(ICollisionObject other)
        {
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
        /// <summary>
        /// Only the prefab and the sound are kept; the direction argument is not stored.
        /// </summary>
        public void SetPrefab(GameObject prefab, AudioClip collectionSound, SectionDirection direction)
        {
            _collectionSound = collectionSound;
            _prefab = prefab;
        }
    }
}
