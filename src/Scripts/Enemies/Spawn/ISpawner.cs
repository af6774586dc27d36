namespace _WildCity.Enemies.Spawn
{
	/// <summary>
	/// A map element that spawns moving enemies while the camera passes it.
	/// </summary>
	public interface ISpawner
	{
		/// <summary>
		/// Raised the pre-spawn time before an enemy is spawned (a warning, e.g. a horn).
		/// </summary>
		event System.Action PreSpawn;

		event System.Action<MovingEnemyBase> Spawned;

		/// <summary>
		/// Starts spawning at once instead of waiting for the camera (e.g. once the camera has turned into a curve).
		/// </summary>
		void StartSpawningFromCurve();
	}
}
