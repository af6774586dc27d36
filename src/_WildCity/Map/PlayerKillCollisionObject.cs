/*
 * A static-enemy collision object that kills the player on entry, using its kill reason and the
 * DeathAnim field. DeathAnim defaults to the generic animation and may be changed after
 * construction. Other colliders pass without effect, and entry always succeeds.
 */
namespace _WildCity.Map
{
	public class PlayerKillCollisionObject : ICollisionObject
	{
		readonly KillReason _killReason;
		public DeathAnims DeathAnim = DeathAnims.Generic;

		public PlayerKillCollisionObject(KillReason killReason)
		{
			_killReason = killReason;
		}

		public CollisionObjectType CollisionObjectType
		{
			get { return CollisionObjectType.StaticEnemy; }
		}

		public bool CollisionObjectEntered(ICollisionObject other)
		{
			if (other.CollisionObjectType == CollisionObjectType.Player)
			{
				Player.Instance.Die(_killReason, DeathAnim);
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
	}
}
