using UnityEngine;

/// <summary>
/// One page of the main menu (shop, collection, run, map, leaderboard); MainMenuController sizes and places it.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MenuTab : MonoBehaviour
{
    public RectTransform RectTransform
    {
        get { return (RectTransform)transform; }
    }
}
