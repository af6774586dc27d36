using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class DeathMenu : Singleton<DeathMenu>
{
	[SerializeField] private Text _stepsLeftText;

	public void Show()
	{
		gameObject.SetActive(true);
		// Never negative: length 120 and score 130 shows 0.
		int stepsLeft = Mathf.Max(DifficultyManager.LevelLength - ScoreManager.Instance.ScoreLevel, 0);
		_stepsLeftText.text = stepsLeft.ToStringWithThousandSeperator();

		// The animator may sit on an inactive child; with none the trigger is skipped.
		var anim = GetComponentInChildren<Animator>(true);
		if (anim != null)
		{
			anim.SetTrigger("show");
		}
	}
}
