/*
 * Shows one localized tooltip at a given position and pivot. It hides again after a fixed unscaled
 * duration or on the next new touch. Show records both the hide time and the frame it was shown
 * in, so Update does not close it on the touch that opened it.
 */
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class TooltipManager : Singleton<TooltipManager>
{
	[SerializeField] private RectTransform _tooltip;
	[SerializeField] private Text _text;
	[SerializeField] private float _showDuration = 3f;

	private float _hideTime;
	private int _shownFrame;

	protected override void Awake()
	{
		base.Awake();
		_tooltip.gameObject.SetActive(false);
	}

	public bool IsShown()
	{
		return _tooltip.gameObject.activeInHierarchy;
	}

	public void Show(string locKey, Vector2 pos, Vector2 pivot)
	{
		_text.text = LanguageManager.Instance.GetTextValue(locKey);
		_tooltip.pivot = pivot;
		_tooltip.position = pos;
		_tooltip.gameObject.SetActive(true);

		// Unscaled time keeps the display length independent of Time.timeScale; the default is 3
		// seconds after showing.
		_hideTime = Time.unscaledTime + _showDuration;
		_shownFrame = Time.frameCount;
	}

	public void Hide()
	{
		_tooltip.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!IsShown())
		{
			return;
		}

		// A touch that began in the same frame as Show is ignored, because frameCount must have
		// advanced.
		bool newTouch = Time.frameCount > _shownFrame && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
		if (newTouch || Time.unscaledTime >= _hideTime)
		{
			Hide();
		}
	}
}
