/*
 * Fires single friendly enemies, one row ahead in the player's lane, at a fixed interval while the
 * powerup lasts.
 */
using System.Collections.Generic;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.Procedual;
using AdvancedInspector;
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class PowerShotPowerup : EnemySpawningPowerup
    {
        private float _nextShootTime = 0.0f;

        [SerializeField]
        private float _pauseBetweenShots = 1.0f;

        protected override List<Point> GetSpawnPositions(int horizontalPlayerPosition, int streetWidth, SectionDirection direction)
        {
            return new List<Point>() { new Point(horizontalPlayerPosition, 1) };
        }

        protected override void OnStart()
        {
            HapticFeedback();

            this._nextShootTime = 0.0f;

            base.OnStart();
        }

        protected override float GetDuration()
        {
            // The duration fits whole shots: value 3 and a 1 second pause give 2.5 seconds, with
            // shots at 0, 1 and 2 seconds.
            return (this.GetValueForPowerupLevel() - 0.5f) * this._pauseBetweenShots;
        }

        protected override void OnUpdate()
        {
            // The timer starts at 0, so the first shot goes out on the first update. It counts
            // down in scaled time.
            if (this._nextShootTime <= 0.0f)
            {
                if (this._startClip != null)
                {
                    Singleton<AudioManager>.Instance.PlayEffect(_startClip);
                }

                this.SpawnEnemies();
                this._nextShootTime = this._pauseBetweenShots;
            }

            this._nextShootTime -= Time.deltaTime;
        }

        protected override int GetEnemyLifes()
        {
            return 1;
        }
        public override PowerupType Type { get { return PowerupType.PowerShot; } }
    }
}
