/*
 * On button click, shows the tooltip for the configured key at the target RectTransform's world
 * position, using the set pivot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowTooltipOnClick : MonoBehaviour 
{
	[SerializeField]
	string _key;
	[SerializeField]
	RectTransform _tooltipPositionObject;
	[SerializeField]
	Vector2 _pivot = new Vector2(.5f,.5f);
	// Use this for initialization
	void Start () {
		GetComponent<Button> ().onClick.AddListener (()=>
			{
				Vector2 pos = _tooltipPositionObject.position;
				THUtils.Singleton<TooltipManager>.Instance.Show(_key,pos,_pivot);
			});
	}
}
