/*
 * Concrete moving enemy that adds nothing to its base class.
 */
namespace _WildCity.Enemies
{
	public class MovingEnemy : MovingEnemyBase
	{
	}
}
