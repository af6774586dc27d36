/*
 * Park-biome map blocker that can be walked onto but reacts to anything that enters it. An enemy
 * is destroyed, the player dies with the banana kill reason and the assigned DeathAnim, and the
 * blocker itself is destroyed with a sound. A tenth of a second later, its collision and its map
 * element are removed through MapManager. It also registers a deactivate call one logical position
 * past its own.
 */
using System;
using _WildCity.Enemies;
using _WildCity.Procedual.GraphicsSections;
using THUtils;
using UnityEngine;

namespace _WildCity.Map
{
    public class BananaBlocker : MapElementBlocker, ICollisionObject
    {
        private KillReason _killReason;
        public DeathAnims DeathAnim;

        public BananaBlocker(BlockerPrefab bananaPrefab)
            : base(BiomeType.Park, false, true, bananaPrefab, false)
        {
            _killReason = KillReason.Banana;
        }

        #region ICollisionObject implementation

        public CollisionObjectType CollisionObjectType { get { return CollisionObjectType.StaticEnemy; } }

        #endregion

        public override bool CollisionObjectEntered(ICollisionObject other)
        {
            var enemy = other as EnemyBase;
            if (enemy != null)
            {
                enemy.SetDestroyed();
            }
            if (other.CollisionObjectType == CollisionObjectType.Player)
            {
                Singleton<Player>.Instance.Die(_killReason, DeathAnim);
            }

            DestroyBlocker();
            // The removal is delayed, and the captured world position tells MapManager which cell
            // to clear.
            Singleton<MapManager>.Instance.DelayExec(0.1f, () =>
            {
                Singleton<MapManager>.Instance.CollisionManualLeave(this, _worldPosition);
                Singleton<MapManager>.Instance.RemoveElement(this, _worldPosition);
            });
            return false;
        }

        protected override void DestroyBlocker()
        {
            // The destroy sound plays only while the blocker is not yet marked destroyed.
            if (!_isDestroyed)
            {
                Singleton<AudioManager>.Instance.PlayEffect(ScriptableSingleton<BlockerSettings>.Instance.BananaDestroySound);
            }
            base.DestroyBlocker();
        }

        public override void AddDistanceFunctionCalls(Action<int, Action, Edge> addFunction, bool addStartDistanceFunction, bool addStopDistanceFunction)
        {
            // Only the stop call is registered, on the bottom edge at the next logical position;
            // the start flag is ignored.
            if (addStopDistanceFunction)
            {
                addFunction(_logicalPositionAbsolute + 1, Deactivate, Edge.Bottom);
            }
        }

        public override bool IsWalkable { get { return true; } }

        public GameObject GetBlockerPrefab()
        {
            return _blockerPrefabInstance.gameObject;
        }
    }
}
