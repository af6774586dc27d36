/*
 * Runs a powerup pickup whose prefab comes from PowerupSettings for its PowerupType; collecting it
 * launches that powerup through PowerupManager. It has no collection sound and does not react to
 * the magnet. When spawned, it sits 0.2 units up and faces along the curve at its tile. FlyIn
 * relaunches the spawned model from 3 units behind onto that raised spot.
 */
using _WildCity.Data;
using _WildCity.PowerUp;
using _WildCity.Procedual;
using DG.Tweening;
using PathologicalGames;
using THUtils;
using UnityEngine;

namespace _WildCity.Map
{
    public class MapElementPowerup : MapElementCollectableBase
    {
        PowerupType _powerupType;

        public MapElementPowerup(PowerupType powerupType)
        {
            _powerupType = powerupType;
            // Passing null leaves the powerup without a collection sound; the direction passed
            // here is not used by the base class.
            SetPrefab(ScriptableSingleton<PowerupSettings>.Instance.GetPowerupPrefab(_powerupType), null,
                SectionDirection.Right);
        }

        public override bool InteractWithMagnet => false;

        protected override void OnCollected()
        {
            PowerupManager.Instance.LaunchPowerUp(_powerupType);
        }

        protected override void OnSpawn()
        {
            //set rotation
            _spawned.transform.rotation = Quaternion.Euler(0,
                CurveMap.Instance.GetCurveForWorldPosition(_worldPosition).IsRightDirection ? 0 : -90, 0);
            _spawned.transform.position += Vector3.up * 0.2f;
        }

        public void FlyIn()
        {
            // Works only while a model is spawned. It jumps 6 units high, once, over 1 second, and
            // ends at the same raised spot OnSpawn uses.
            _spawned.transform.position = _worldPosition + Vector3.back * 3;
            _spawned.transform.DOJump(_worldPosition + Vector3.up*0.2f, 6f, 1, 1f);
        }
    }
}
