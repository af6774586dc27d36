using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _WildCity;

/// <summary>
///  Gets the amount of daily rewards (from facebook friends) and updates UI
/// </summary>
public class FriendRewardsAvailableDisplay : MonoBehaviour
{
	[SerializeField] private Text _text;
	[SerializeField] private RectTransform _panel;

	void OnEnable ()
	{
		// Coroutines stop when the object is disabled, so each enable starts a fresh loop.
		StartCoroutine(DoUpdate());
	}

	private System.Collections.IEnumerator DoUpdate()
	{
		while (true)
		{
			_text.text = FacebookHandler.Instance.FriendRewardsAvailable.ToString();
			// The panel is shown only while at least one reward is available.
			_panel.gameObject.SetActive(FacebookHandler.Instance.FriendRewardsAvailable > 0);
			yield return new WaitForSeconds(1);
		}
	}
}
