/*
 * Sources of invincibility: a powerup or respawning.
 */
namespace _WildCity
{
    public enum InvincibilityType
    {
        Powerup,
        Respawn
    }
}
