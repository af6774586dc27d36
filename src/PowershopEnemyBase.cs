/*
 * Gives spawned helper enemies a hit count. Colliding with most enemies and blockers costs one
 * life. At zero the enemy is removed with a pooled death effect, and the collision is reported as
 * handled without calling the base handler. Hits on moving enemies other than crab and snake
 * patrollers also drop a coin at this enemy's position, even on the hit that destroys it.
 */
using _WildCity;
using _WildCity.Enemies;
using _WildCity.Enemies.Crab;
using static _WildCity.Enemies.Snake;
using _WildCity.Map;
using PathologicalGames;
using THUtils;
using UnityEngine;

public class PowershopEnemyBase : MovingEnemyBase
{
    [SerializeField]
    private ParticleSystem _deathParticlePrefab;

    public int Lifes { get; set; }

    public override bool CollisionObjectEntered(ICollisionObject other)
    {
        if (other.CollisionObjectType == CollisionObjectType.MovingEnemy
            && !(other is PatrolingEnemy<CrabParameters>)
            && !(other is PatrolingEnemy<SnakeParameters>))
        {
            Singleton<CoinSpawner>.Instance.SpawnCoin(this.transform.position);
        }

        if (other.CollisionObjectType == CollisionObjectType.MovingEnemy
            || other.CollisionObjectType == CollisionObjectType.StaticEnemy
            || other.CollisionObjectType == CollisionObjectType.Blocker)
        {
            if (!(other is PatrolingEnemy<SnakeParameters>)
                && !(other is MapElementTimedSewer)
                && !(other is MapElementTimedTurtle)
                && !(other is PlayerKillCollisionObject))
            {
                // Lifes is set by the spawner, so with 1 the first counted hit destroys the enemy.
                // Snakes, timed sewers, timed turtles and player kill objects never cost a life.
                Lifes--;

                if (Lifes <= 0)
                {
                    this.SetDestroyed();

                    var particles = PoolManager.Pools["Particles"].Spawn(_deathParticlePrefab, transform.position, Quaternion.identity);
                    particles.Play();

                    return true;
                }
            }
        }

        return base.CollisionObjectEntered(other);
    }

}
