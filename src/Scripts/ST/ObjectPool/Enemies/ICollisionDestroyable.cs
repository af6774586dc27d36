namespace _WildCity.Enemies
{
	/// <summary>
	/// Something on the map that a collision can destroy (a power-up, a friendly enemy or a banana).
	/// </summary>
	public interface ICollisionDestroyable
	{
		bool Destroyed { get; }

		void SetDestroyed();
	}
}
