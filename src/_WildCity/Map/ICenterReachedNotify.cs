/*
 * Receives the tile whose centre an object reached; EnemyBase forwards it to CenterReached.
 */
namespace _WildCity.Map
{
	public interface ICenterReachedNotify
	{
		void ObjectCenterReached(Point point);
	}
}
