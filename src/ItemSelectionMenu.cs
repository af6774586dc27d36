/*
 * Tracks up to two selected powerup buttons, newest first, and recolors each button as it joins or
 * leaves the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using THUtils;
using _WildCity.Data;

/// <summary>
/// Item selection menu for the toggle on/off of powerups UI
/// </summary>
public class ItemSelectionMenu : Singleton<ItemSelectionMenu>
{
	[SerializeField] private Color _disableColor;
	[SerializeField] private Color _enableColor;
	
	private List<ItemSelectionButton> _selectedButtons = new List<ItemSelectionButton>(2);

	public Color DisableColor { get { return _disableColor; } }
	public Color EnableColor { get { return _enableColor; } }


	public void Start()
	{
		UpdatePowerupSelection();
	}

	public void SelectButton(ItemSelectionButton button)
	{
		//if already selected, disable it
		if (_selectedButtons.Contains(button))
		{
			_selectedButtons.Remove(button);
			button.Disable();
		}
		else 
		{
			// A third pick evicts the older one at index 1: selecting A then B gives [B, A];
			// selecting C then disables A and leaves [C, B].
			if (_selectedButtons.Count >= 2)
			{
				_selectedButtons[1].Disable();
				_selectedButtons.RemoveAt(1);
			}

			_selectedButtons.Insert(0, button);
			button.Enable();
		}
		UpdatePowerupSelection();
	}


	private void UpdatePowerupSelection()
	{
	}
}
