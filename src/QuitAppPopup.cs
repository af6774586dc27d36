/*
 * Shows, hides and reports the state of one popup panel by toggling its GameObject, and quits the
 * application on request.
 */
using UnityEngine;

public class QuitAppPopup : THUtils.Singleton<QuitAppPopup> {
	public RectTransform Panel;

	public bool IsShown()
	{
		return Panel.gameObject.activeInHierarchy;
	}

	public void Close()
	{
		Panel.gameObject.SetActive(false);
	}

	public void Show()
	{
		Panel.gameObject.SetActive(true);
	}

	public void Quit()
	{
		Application.Quit();
	}
}
