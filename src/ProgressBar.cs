/*
 * Runs an endless coroutine that checks the player's logical position every 0.1 seconds. When the
 * position has moved, it lights distance indicators in proportion to progress through the level
 * and plays a sound for each indicator that turns on.
 */
using System.Collections;
using THUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.Procedual;
using DG.Tweening;
using _WildCity;

public class ProgressBar : MonoBehaviour
{
	[SerializeField] private GameObject[] _distanceIndicators;
	[SerializeField] private AudioClip _soundEffect;

	private void Start()
	{
        StartCoroutine(DoUpdate());
	}

	private IEnumerator DoUpdate()
	{
        // Starts at -1 so the first pass normally counts as a change and redraws.
        float lastlogicalPosition = -1;

        while (true)
        {
            float logicalPosition = Player.Instance.LogicalPosition;

            if (!lastlogicalPosition.Nearly(logicalPosition, 0.001f))
            {
                // The 0.05 lead means, for example, that position 45 of 100 gives 0.5, which
                // lights indicators 1 and 2 of 5 (thresholds 0.2 and 0.4) but not 3 (0.6).
                float value = logicalPosition / MapManager.Instance.LevelLength + 0.05f;

                // Kept as a float so (i + 1) / c is a float division.
                float c = _distanceIndicators.Length;
                for (int i = 0; i < c; i++)
                {
                    bool active = value >= (i + 1) / c;
                    // The sound plays only on an off-to-on change, not for indicators that were
                    // already lit.
                    if (active && !_distanceIndicators[i].activeSelf && _soundEffect != null)
                    {
                        AudioManager.Instance.PlayEffect(_soundEffect);
                    }

                    _distanceIndicators[i].SetActive(active);
                }
            }

            lastlogicalPosition = logicalPosition;

            yield return new WaitForSeconds(0.1f);
        }
	}
}
