/*
 * Kinds of objects in tile collisions; EnemyBase reacts specially to Player.
 */
namespace _WildCity.Map
{
    public enum CollisionObjectType
    {
        Player,
        Coin,
        Water,
        Trigger,
        StaticEnemy,
        MovingEnemy,
        MovingPlatform,
        Blocker
    }
}
