/*
 * Powerup toggle button that passes its clicks to the menu singleton, which decides the selection
 * and calls Enable or Disable to recolor it.
 */
using UnityEngine;
using THUtils;
using _WildCity.Data;
using UnityEngine.UI;

/// <summary>
/// Item selection button for powerups UI
/// </summary>
public class ItemSelectionButton : MonoBehaviour
{
	private Button _button;

	public PowerupType PowerupType;
	
	private void Start()
	{
		_button = GetComponent<Button>();
		SetColor(Singleton<ItemSelectionMenu>.Instance.DisableColor);
		_button.onClick.AddListener(ButtonClicked);
	}

	private void ButtonClicked()
	{
		Singleton<ItemSelectionMenu>.Instance.SelectButton(this);
	}

	public void Enable()
	{
		SetColor(Singleton<ItemSelectionMenu>.Instance.EnableColor);
	}

	public void Disable()
	{
		SetColor(Singleton<ItemSelectionMenu>.Instance.DisableColor);
	}

	private void SetColor(Color c)
	{
		// ColorBlock is a struct, so it is copied, edited and assigned back; setting all three
		// states keeps the color the same when hovered or not interactable.
		var cb = _button.colors;
		cb.normalColor = c;
		cb.highlightedColor = c;
		cb.disabledColor = c;
		_button.colors = cb;
	}
}
