/*
 * A walkable water tile that drowns the player on reaching its centre, unless the tile is covered.
 * It counts as covered when the topmost element stacked at its position is walkable and isn't
 * water, or when any collision object there is a moving platform. Entry always succeeds, so
 * stepping on is allowed and death comes only at the centre.
 */
namespace _WildCity.Map
{
    public class MapElementWater : MapElement, ICollisionObject
    {
        public override bool IsWalkable
        {
            get { return true; }
        }

        protected override bool ActivatesInView
        {
            get { return false; }
        }

        public CollisionObjectType CollisionObjectType
        {
            get { return CollisionObjectType.Water; }
        }

        public bool CollisionObjectEntered(ICollisionObject other)
        {
            return true;
        }

        public void CollisionObjectLeft(ICollisionObject other)
        {
        }

        public void CollisionObjectReachedCenter(ICollisionObject other)
        {
            //Player landed in me
            if (other.CollisionObjectType == CollisionObjectType.Player && !Player.Instance.IsDead && !IsCovered())
            {
                Player.Instance.Die(KillReason.Water, DeathAnims.Drowning);
            }
        }

        public void CollisionObjectTryLeft(ICollisionObject other)
        {
        }

        public void FrontEnteredNewTile(Point point)
        {
        }

        bool IsCovered()
        {
            // The stack at its own position is looked up. With no gameplay layout or no element
            // there, the water counts as uncovered.
            var tile = MapManager.Instance.GetMapElementAt(_worldPosition);
            if (tile == null)
            {
                return false;
            }

            var topMost = tile.TopMost;
            if (topMost != this && !(topMost is MapElementWater) && topMost.IsWalkable)
            {
                return true;
            }

            var objectsOnTile = tile.CollisionObjectsOnMe;
            for (var i = 0; i < objectsOnTile.Count; i++)
            {
                if (objectsOnTile[i].CollisionObjectType == CollisionObjectType.MovingPlatform)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
