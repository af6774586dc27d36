/*
 * Exposes the tab's RectTransform; RequireComponent makes the cast in the getter succeed.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class MenuTab : MonoBehaviour
{
	public RectTransform RectTransform
	{
		get { return (RectTransform)transform; }
	}
}
