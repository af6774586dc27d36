using _WildCity.Map;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class EndgameMenu : Singleton<EndgameMenu>
{
	[SerializeField] private Text _levelText;
	[SerializeField] private GameObject _newLevelUnlocked;

	public void Show()
	{
		gameObject.SetActive(true);
		_levelText.text = (MapManager.Instance.Parameters.LevelNumber + 1).ToString();
		// Shown only when the last level was won.
		_newLevelUnlocked.SetActive(LevelSelectionMenu.WonLastLevel);

		// The animator may sit on an inactive child; with none the trigger is skipped.
		var anim = GetComponentInChildren<Animator>(true);
		if (anim != null)
		{
			anim.SetTrigger("show");
		}
	}
}
