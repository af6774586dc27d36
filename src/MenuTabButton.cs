/*
 * Holds inspector-assigned references to a menu tab button's icon, label and toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuTabButton : MonoBehaviour
{
	public Image Icon;
	public RectTransform IconRectTransform;
	public Text Text;
	public Toggle Toggle;
}
