/*
 * Player death animation variants that an enemy passes when it kills the player.
 */
namespace _WildCity
{
    public enum DeathAnims
    {
        Generic,
        Drowning
    }
}
