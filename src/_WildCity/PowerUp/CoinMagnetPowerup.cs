/*
 * Pulls collectables near the player toward them while the magnet powerup runs. OnStart hooks
 * CheckPlayerPos into fixed update. Each step it claims magnet-enabled collectables in a 7 by 7
 * block of map cells around the player, then moves every claimed item a tenth of the way to the
 * player and collects it once it is close. After OnEnd sets _stop no new items are claimed, but
 * items already in flight are still pulled in, and the handler unhooks itself only once the list
 * is empty.
 */
using System;
using System.Collections.Generic;
using _WildCity.Data;
using _WildCity.Map;
using AdvancedInspector;
using PathologicalGames;
using THUtils;
using THUtils.Scripts;
using Unitilities.Tuples;
using UnityEngine;

namespace _WildCity.PowerUp
{
    public class CoinMagnetPowerup : PowerupBase
    {
        private bool _stop = false;

        /// <summary>
        /// Claimed item transforms, each paired with the clip to play when it is collected.
        /// </summary>
        private List<Tuple2<Transform, AudioClip>> _activeCoins = new List<Tuple2<Transform, AudioClip>>();

        public override PowerupType Type { get { return PowerupType.CoinMagnet; } }

        protected override void OnStart()
        {
            HapticFeedback();
            Singleton<MagnetMarker>.Instance.Particles.Play();
            SingletonAutoInstance<UnityUpdateHelper>.Instance.OnFixedUpdate += this.CheckPlayerPos;
            _stop = false;
        }

        protected override void OnEnd()
        {
            Singleton<MagnetMarker>.Instance.Particles.Stop();
            _stop = true;
        }

        private void CheckPlayerPos()
        {
            if (!_stop)
            {
                Point mapPos = MapManager.GetMapPos(Singleton<Player>.Instance.transform);
                // X and Y each run from 3 below to 3 above the player's map cell, 7 cells each
                // way.
                for (int i = mapPos.X - 3; i < mapPos.X + 4; i++)
                {
                    for (int j = mapPos.Y - 3; j < mapPos.Y + 4; j++)
                    {
                        MapElement mapElementAt = Singleton<MapManager>.Instance.GetMapElementAt(i, j);
                        if (mapElementAt != null)
                        {
                            var element = (mapElementAt.TopMost as MapElementCollectableBase);
                            if (element != null && element.InteractWithMagnet)
                            {
                                AudioClip clip;
                                Transform target = element.CollectedExternal(out clip).transform;
                                if (target != null)
                                {
                                    _activeCoins.Add(new Tuple2<Transform, AudioClip>(target, clip));
                                }
                            }
                        }
                    }
                }
            }

            Vector3 position = Singleton<Player>.Instance.transform.position;
            for (int i = 0; i < _activeCoins.Count; i++)
            {
                var target = _activeCoins[i].first;
                // A fixed 10 percent step. With the player still, a coin 10 units away is within 1
                // unit after 22 steps, since 0.9 to the 22nd times 10 is about 0.98.
                target.position = Vector3.Lerp(target.position, position, 0.1f);
                if ((target.position - position).sqrMagnitude <= 1.0f)
                {
                    Singleton<ScoreManager>.Instance.OnCoinCollected();
                    Singleton<AudioManager>.Instance.PlayEffect(_activeCoins[i].second);
                    PoolManager.Pools["Objects"].Despawn(target);
                    // Decrementing i keeps the item that moved into this slot from being skipped.
                    _activeCoins.RemoveAt(i--);
                }
            }

            if (_stop && _activeCoins.Count == 0)
            {
                SingletonAutoInstance<UnityUpdateHelper>.Instance.OnFixedUpdate -= this.CheckPlayerPos;
            }
        }
    }
}
