/*
 * Selects the attached Button each time this object becomes enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.UI
{
	[RequireComponent(typeof(Button))]
	public class SelectButtonOnEnable : MonoBehaviour
	{
		void OnEnable()
		{
			GetComponent<Button>().Select();
		}
	}
}
