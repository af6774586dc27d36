/*
 * A base for triggers that run subclass code when the player enters or tries to leave. The
 * collision callbacks forward only player events to the two abstract hooks. Entry always succeeds,
 * and other colliders are ignored.
 */
using _WildCity.Procedual;

namespace _WildCity.Map
{
	public abstract class PlayerTrigger : ICollisionObject
	{
		protected PlayerTrigger(ISectionPlacement sectionPlacement, Point position)
		{
			// Registration happens in the base constructor, before any subclass constructor body
			// runs, so subclass fields aren't yet set at that point.
			sectionPlacement.AddCollisionObject(position, this);
		}

		public CollisionObjectType CollisionObjectType
		{
			get { return CollisionObjectType.Trigger; }
		}

		protected abstract void OnPlayerEnter();

		protected abstract void OnPlayerTryLeave();

		public bool CollisionObjectEntered(ICollisionObject other)
		{
			if (other.CollisionObjectType == CollisionObjectType.Player)
			{
				OnPlayerEnter();
			}

			return true;
		}

		public void CollisionObjectTryLeft(ICollisionObject other)
		{
			if (other.CollisionObjectType == CollisionObjectType.Player)
			{
				OnPlayerTryLeave();
			}
		}

		public void CollisionObjectLeft(ICollisionObject other)
		{
		}

		public void CollisionObjectReachedCenter(ICollisionObject other)
		{
		}

		public void FrontEnteredNewTile(Point point)
		{
		}
	}
}
