/*
 * Switches the leaderboard between the friends view and the global view. The button for the active
 * filter is made non-interactable and given the disabled tint, and the other button is re-enabled.
 * Then the shared FacebookHandler filter is set and its leaderboard UI is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighscoreFilter : MonoBehaviour
{
    public Button FriendFilterButton;
    public Button GlobalFilterButton;

    private Color _interactableColor;
    private Color _nonInteractableColor;

    public void Awake()
    {
        // Both tints are read from the buttons' starting colors. The scene must therefore open
        // with the global button looking enabled and the friend button looking disabled.
        _interactableColor = GlobalFilterButton.GetComponent<Image>().color;
        _nonInteractableColor = FriendFilterButton.GetComponent<Image>().color;
    }

    public void UserActionActivateFriendFilter()
    {
        FriendFilterButton.interactable = false;
        FriendFilterButton.GetComponent<Image>().color = _nonInteractableColor;
        GlobalFilterButton.interactable = true;
        GlobalFilterButton.GetComponent<Image>().color = _interactableColor;
        // The filter is set before UpdateLeaderboardUI so the refresh uses the new view.
        THUtils.Singleton<FacebookHandler>.Instance.Filter = FacebookHandler.LeaderboardFilter.Friends;
        THUtils.Singleton<FacebookHandler>.Instance.UpdateLeaderboardUI();
    }

    public void UserActionActivateGlobalFilter()
    {
        FriendFilterButton.interactable = true;
        FriendFilterButton.GetComponent<Image>().color = _interactableColor;
        GlobalFilterButton.interactable = false;
        GlobalFilterButton.GetComponent<Image>().color = _nonInteractableColor;
        THUtils.Singleton<FacebookHandler>.Instance.Filter = FacebookHandler.LeaderboardFilter.Global;
        THUtils.Singleton<FacebookHandler>.Instance.UpdateLeaderboardUI();
    }
}
