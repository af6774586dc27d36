namespace _WildCity.Enemies
{
	/// <summary>
	/// An enemy that runs straight along its way and does nothing more (cars and the animals crossing or running along
	/// the street): MovingEnemyBase as it is. Its prefab gives the kill reason, movement and tiles.
	/// </summary>
	public class MovingEnemy : MovingEnemyBase
	{
	}
}
