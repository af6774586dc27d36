/*
 * Binds the patrolling spawner to Snake parameters and passes them on unchanged.
 */
using _WildCity.Enemies.Spawn;

namespace _WildCity.Enemies.Spawn
{
	public class SnakeSpawnerSingle : PatrolingEnemySpawner<Snake.SnakeParameters> {
		public SnakeSpawnerSingle(Snake.SnakeParameters parameters) : base(parameters) {
		}
	}
}
