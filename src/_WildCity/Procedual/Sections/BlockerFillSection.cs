/*
 * A one-unit filler section whose only gameplay is blockers. On creation it first places the
 * pending powerup if the section starts at or past its target. It then sets the blocker count:
 * zero for a dash or when the next curve is within the section's length, otherwise a
 * difficulty-interpolated percentage of the street width. SetEmpty zeros both percentage ranges.
 */
using System.Collections.Generic;
using AdvancedInspector;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.PowerUp;
using _WildCity.Procedual.Sections.Gameplay;
using Unitilities.Tuples;
using UnityEngine;

namespace _WildCity.Procedual.Sections
{
    public class BlockerFillSection : Section
    {
        private GMBlockers _blockers;
        /// <summary>
        /// The easy end of the interpolation; e.g. a 10% max on street width 8 gives
        /// RoundToInt(0.8) = 1 blocker.
        /// </summary>
        [SerializeField, RangeValue(0, 100)] private RangeFloat _easyAmountPercentOfStreetWidth = new RangeFloat(0, 10);
        [SerializeField, RangeValue(0, 100)] private RangeFloat _hardAmountPercentOfStreetWidth = new RangeFloat(0, 10);
        
        private int _length = 1;

        /// <summary>
        /// Never below 1, whatever Setup receives.
        /// </summary>
        public override int Length => this._length > 0 ? this._length : 1;

        public void Setup(int length, int width)
        {
            this._length = length;
        }

        public void SetEmpty()
        {
            this._easyAmountPercentOfStreetWidth = new RangeFloat(0, 0);
            this._hardAmountPercentOfStreetWidth = new RangeFloat(0, 0);
        }

        public override List<IGameplayModule> GetUsedModules()
        {
            return GameplayModulesToList(_blockers);
        }

        /// <summary>
        /// Spawns the pending powerup on the first free player-path point, then advances the shared
        /// target to the next entry of the powerup map, or far ahead when none remains.
        /// </summary>
        private void CheckPowerups(out PowerupType? powerupType)
        {
            ContinuousParameters continuous = SectionMap.ContinuousParameters;
            if (continuous.NextPowerupLogicalPosition <= this.LogicalStartPosition)
            {
                powerupType = continuous.NextPowerup;
                Point playerPathPoint = this.GetFreePlayerPath()[0];
                // X is clamped into -2..1; e.g. 3 becomes 1 and -4 becomes -2.
                if (powerupType == PowerupType.Dash)
                {
                    //Make sure we can always dash!
                    playerPathPoint.X = Mathf.Min(1, Mathf.Max(-2, playerPathPoint.X));
                }

                THUtils.Singleton<PowerupManager>.Instance.RegisterPowerupSpawn(this.GetWorldPosition(playerPathPoint),
                    continuous.NextPowerup, true);

                Tuple2<int, PowerupType> next = MapManager.Instance.SectionMap.PowerupMap.GetNextPowerup();
                if (next != null)
                {
                    continuous.NextPowerupLogicalPosition = next.first;
                    continuous.NextPowerup = next.second;
                }
                else
                {
                    continuous.NextPowerupLogicalPosition = 100000000;
                    continuous.NextPowerup = PowerupType.BirdCall;
                }
            }
            else
            {
                powerupType = null;
            }
        }

        protected internal override void OnCreateSection()
        {
            CheckPowerups(out PowerupType? powerupType);
            this._blockers = new GMBlockers();
            // Checked before the amount calculation, so a dash spawn or a curve within reach
            // leaves the section without blockers.
            if (powerupType == PowerupType.Dash || SectionMap.ContinuousParameters.DistanceToNextCurve <= Length)
            {
                _blockers.OverrideAmount(new RangeInt(0, 0));
                return;
            }

            this._blockers.OverrideAmount(new RangeInt(
                Mathf.RoundToInt(DifficultyManager.GetValue(_easyAmountPercentOfStreetWidth.min, _hardAmountPercentOfStreetWidth.min) / 100f * this.StreetWidth), 
                Mathf.RoundToInt(DifficultyManager.GetValue(_easyAmountPercentOfStreetWidth.max, _hardAmountPercentOfStreetWidth.max) / 100f * this.StreetWidth)));
        }
    }
}
