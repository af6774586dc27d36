/*
 * Participant in tile collisions, notified by MapElement as objects meet on, leave, try to leave
 * or reach the centre of a tile. A true result from Entered lets the arriving object react in
 * turn.
 */
namespace _WildCity.Map
{
	public interface ICollisionObject
	{
		CollisionObjectType CollisionObjectType { get; }

		bool CollisionObjectEntered(ICollisionObject other);

		void CollisionObjectLeft(ICollisionObject other);

		void CollisionObjectReachedCenter(ICollisionObject other);

		void CollisionObjectTryLeft(ICollisionObject other);

		void FrontEnteredNewTile(Point point);
	}
}
