/*
 * Shows a random localized hint each time the object is enabled, with keys loaded once from the
 * "Hint." category. No hint repeats until all have been used, then a new round starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class ShowHints : MonoBehaviour 
{
	[SerializeField]
	private Text _text;

	List<string> _availableHints;
	List<string> _usedHints;

	public void OnEnable()
	{
		if(_availableHints == null)
		{
			_availableHints = LanguageManager.Instance.GetKeysWithinCategory ("Hint.");
			_usedHints = new List<string> ();
		}
		SetText();
	}

	void SetText()
	{	
		if(_availableHints.Count==0)
		{
			// With no hint keys at all, a fixed fallback message is shown instead.
			if(_usedHints.Count==0 || !_text)
			{
				_text.text = "Too bad. You just died..";
				return;
			}else
			{
				// Once every hint is used, the used list becomes the available list and one is
				// picked again.
				_availableHints = _usedHints;
				_usedHints = new List<string> ();
				SetText();
			}
		}
		else
		{
			int hintIndex = Random.Range(0,_availableHints.Count);
			_text.text = LanguageManager.Instance.GetTextValue(_availableHints[hintIndex]);
			_usedHints.Add (_availableHints [hintIndex]);
			_availableHints.Remove(_availableHints[hintIndex]);
		}
	}
}
