/*
 * Popup panel with buttons that open the cloud service's achievements and leaderboards overlays or
 * sign out. Showing or closing the panel also turns on or off raycast hits on the background
 * graphic, so touches behind the panel are blocked only while it is open.
 */
using UnityEngine;
using CloudOnce;
using THUtils;
using UnityEngine.UI;
using _WildCity;

public class GooglePlayGamesFeaturesPopup : Singleton<GooglePlayGamesFeaturesPopup>
{
	public RectTransform Panel;
	public Graphic _facebookInviteBg;

	
	public bool IsShown()
	{
		return Panel.gameObject.activeInHierarchy;
	}

	public void Close()
	{
		Panel.gameObject.SetActive(false);
		_facebookInviteBg.raycastTarget = false;
	}

	public void Show()
	{
        Panel.gameObject.SetActive(true);
        _facebookInviteBg.raycastTarget = true;
	}

	public void OpenAchievementsUI()
	{
		Cloud.Achievements.ShowOverlay();
	}

	public void OpenLeaderboardsUI()
	{
		Cloud.Leaderboards.ShowOverlay(string.Empty);
	}

	public void SignOutAndClose()
	{
		Cloud.SignOut();
		Close();
	}

}
