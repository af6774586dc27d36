/*
 * Empty marker interface that declares no members.
 */
namespace _WildCity.Enemies
{
	public interface ICollisionDestroyable
	{
	}
}
