/*
 * Spawners report each moving enemy they create through Spawned.
 */
namespace _WildCity.Enemies.Spawn
{
	public interface ISpawner
	{
		event System.Action<MovingEnemyBase> Spawned;
	}
}
