/*
 * On Awake the loading panel is shown if AppStartManager.LoadingProgress has already reached 1 and
 * hidden otherwise; Show and Hide toggle it later.
 */
using THUtils;
using UnityEngine;

public class LoadingManager : Singleton<LoadingManager>
{
	[SerializeField] private GameObject _panel;

	protected override void Awake()
	{
		base.Awake();

		if (AppStartManager.LoadingProgress >= 1f)
		{
			Show();
		}
		else
		{
			Hide();
		}
	}

	public void Show()
	{
		_panel.SetActive(true);
	}

	public void Hide()
	{
		_panel.SetActive(false);
	}
}
