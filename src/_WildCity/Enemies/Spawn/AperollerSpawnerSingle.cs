/*
 * Binds the patrolling spawner to Aperoller parameters and passes them on unchanged.
 */
using _WildCity.Enemies.Spawn;

namespace _WildCity.Enemies.Spawn
{
	public class AperollerSpawnerSingle : PatrolingEnemySpawner<Aperoller.AperollerParameters> {
		public AperollerSpawnerSingle (Aperoller.AperollerParameters parameters) : base(parameters) {
		}
	}
}
