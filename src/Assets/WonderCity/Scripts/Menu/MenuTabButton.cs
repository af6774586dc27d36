using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the main menu's navigation bar: its toggle switches to its tab, MainMenuController animates the rest.
/// </summary>
public class MenuTabButton : MonoBehaviour
{
    public Image Icon;
    public RectTransform IconRectTransform;
    public Text Text;
    public Toggle Toggle;
}
