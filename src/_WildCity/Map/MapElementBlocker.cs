/*
 * A tile that blocks movement until something breaks it. When active, it shows a blocker prefab
 * from BlockerSettings and enters itself as a collision object on the element at its own position.
 * Once destroyed it is walkable. A colliding player breaks it unless it is set to block an
 * invincible player. A moving enemy breaks it only when the turtle flag is set. Destruction is
 * permanent, so later activations spawn nothing.
 */
using _WildCity.Procedual.GraphicsSections;
using THUtils;

namespace _WildCity.Map
{
    public class MapElementBlocker : MapElement, ICollisionObject
    {
        readonly BiomeType _biomeType;
        readonly bool _isSidewalk;
        readonly BlockerPrefab _customBlockerPrefab;
        readonly bool _blockInviPlayer;
        readonly bool _blockForTurtles;

        protected BlockerPrefab _blockerPrefabInstance;
        protected bool _isDestroyed;

        public MapElementBlocker(BiomeType biomeType,
            bool isSidewalk,
            bool canBlockPartyStreet = false,
            BlockerPrefab customBlockerPrefab = null,
            bool blockInviPlayer = false,
            bool blockForTurtles = false)
        {
            _biomeType = biomeType;
            _isSidewalk = isSidewalk;
            _customBlockerPrefab = customBlockerPrefab;
            _blockInviPlayer = blockInviPlayer;
            _blockForTurtles = blockForTurtles;
        }

        public override bool IsWalkable
        {
            get { return _isDestroyed; }
        }

        public bool BlockInviPlayer
        {
            get { return _blockInviPlayer; }
        }

        public override void Activate()
        {
            base.Activate();
            // This early return keeps a broken blocker from reappearing. It also stops a second
            // prefab and a second collision entry when Activate runs again.
            if (_isDestroyed || _blockerPrefabInstance != null)
            {
                return;
            }

            _blockerPrefabInstance = ScriptableSingleton<BlockerSettings>.Instance.SpawnBlockerPrefab(_worldPosition,
                _biomeType, _isSidewalk, _customBlockerPrefab);
            // Enters this blocker into the collision objects of the map element at its own world
            // position.
            MapManager.Instance.CollisionManualEnter(this, _worldPosition);
        }

        protected override void Deactivate()
        {
            base.Deactivate();
            MapManager.Instance.CollisionManualLeave(this, _worldPosition);
            if (_blockerPrefabInstance != null)
            {
                // Despawn is used for the ordinary deactivation path, while DestroyBlocker uses
                // Break instead.
                _blockerPrefabInstance.Despawn();
                _blockerPrefabInstance = null;
            }
        }

        #region CollisionObject

        public CollisionObjectType CollisionObjectType
        {
            get { return CollisionObjectType.Blocker; }
        }

        /// <summary>
        /// Entry always succeeds. The only effect of a collision is whether the blocker breaks.
        /// </summary>
        public virtual bool CollisionObjectEntered(ICollisionObject other)
        {
            //the player only gets onto a blocker when he is invincible
            if (other.CollisionObjectType == CollisionObjectType.Player && !_blockInviPlayer ||
                other.CollisionObjectType == CollisionObjectType.MovingEnemy && _blockForTurtles)
            {
                DestroyBlocker();
            }

            return true;
        }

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

        #endregion

        protected virtual void DestroyBlocker()
        {
            if (_isDestroyed)
            {
                return;
            }

            // The flag is set first, so collisions arriving during the break see an already
            // destroyed blocker and return at once.
            _isDestroyed = true;
            MapManager.Instance.CollisionManualLeave(this, _worldPosition);
            if (_blockerPrefabInstance != null)
            {
                _blockerPrefabInstance.Break();
                // The reference is dropped so a later Deactivate doesn't despawn the broken prefab
                // a second time.
                _blockerPrefabInstance = null;
            }
        }
    }
}
