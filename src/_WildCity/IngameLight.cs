/*
 * Sets the scene light's shadows to hard or none from the stored shadow setting. When no
 * GameSettings instance exists, the shadows are left unchanged.
 */
using THUtils;
using UnityEngine;

namespace _WildCity
{
    [RequireComponent(typeof(Light))]
    public class IngameLight : Singleton<IngameLight>
    {
        private void Awake()
        {
            base.Awake();
            if (GameSettings.Instance)
            {
                GetComponent<Light>().shadows = GameSettings.Instance.ShadowEnabled ? LightShadows.Hard : LightShadows.None;
            }
        }
    }
}
