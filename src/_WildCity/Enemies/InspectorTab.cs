/*
 * Inspector tab groups; EnemyBase places its kill fields under Generic.
 */
namespace _WildCity.Enemies
{
	public enum InspectorTab
	{
		Generic,
		Collision
	}
}
