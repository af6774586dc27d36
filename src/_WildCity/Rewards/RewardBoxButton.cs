/*
 * Drives one inventory slot's button in the UI. Each frame, Update works out a display state from
 * the box in slot _index and the inventory's selected box; UpdateGraphics redraws only when that
 * state changes. While a box is unlocking, the countdown text is refreshed every frame. Clicks are
 * dispatched on the current state to a tooltip, the box popup, or opening the box. Animator
 * parameters ("empty", "ready", "prime", "new") are set alongside the state checks.
 */
using System;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

namespace _WildCity.Rewards
{
	public class RewardBoxButton : MonoBehaviour
	{
		[SerializeField]
		private int _index;

		[SerializeField]
		private Image _image_boxSprite;

		[SerializeField]
		private Graphic _slotEmptyText;

		[SerializeField]
		private Graphic _startUnlockText;

		[SerializeField]
		private GameObject _countdownParent;

		[SerializeField]
		private Text _countdownText;

		[SerializeField]
		private Text _totalOpenTimeText;

		[SerializeField]
		private Graphic _openBoxText;

		[SerializeField]
		private Graphic _waitForOtherBoxText;

		[SerializeField]
		private CanvasGroup _background;

		[SerializeField]
		private GameObject _bgEmpty;

		[SerializeField]
		private GameObject _bgNormal;

		[SerializeField]
		private GameObject _bgUnlocking;

		[SerializeField]
		private GameObject _bgActive;

		[SerializeField]
		private GameObject _boxShine;

		/// <summary>
		/// When _useDebugState is set, this value replaces the computed state, so the layouts can
		/// be previewed in the inspector.
		/// </summary>
		[SerializeField]
		private RewardButtonState _debuState;

		[SerializeField]
		private bool _useDebugState;


		[SerializeField]
		private RectTransform _tooltipPosition;

		private RewardButtonState _state;

		enum RewardButtonState
		{
			Empty,
			Closed_Unlockable,
			Closed_OtherUnlocking,
			DuringUnlock,
			Unlocked,
		}

		private Animator _imageAnimator;

		private void Awake()
		{
			((RectTransform)_image_boxSprite.transform).sizeDelta = new Vector2(-500, -500);
		}

		private void Start()
		{
			// The animator must be fetched before UpdateRewardButtonState, which sets its
			// parameters.
			_imageAnimator = _image_boxSprite.GetComponentInParent<Animator>();
			gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
			UpdateRewardButtonState();
			UpdateGraphics();
		}

		private void Update()
		{
			if (UpdateRewardButtonState())
			{
				UpdateGraphics();
			}

			var box = RewardBoxesInventory.Instance.RewardBoxes[_index];

			if (_state == RewardButtonState.DuringUnlock)
			{
				// Seconds are truncated to a whole number before formatting, so the display
				// changes once per second.
				int remainingSeconds = (int)box.TimeRemaining;
				_countdownText.text = (TimeSpan.FromSeconds(remainingSeconds)).ToReadable(true, true);
			}

			// The "new" animation waits until player data has loaded and no level win is showing;
			// New is then cleared and saved, so it plays once per box.
			if (!box.IsEmptyBox && box.New && !LevelSelectionMenu.WonLastLevel && PlayerInventory.HasLoaded)
			{
				box.New = false;
				RewardBoxesInventory.Instance.Save();
				_imageAnimator.SetBool("empty", false);
				_imageAnimator.SetTrigger("new");
			}
		}

		private void OnClick()
		{
			var box = RewardBoxesInventory.Instance.RewardBoxes[_index];
			switch (_state)
			{
				case RewardButtonState.Empty:
					THUtils.Singleton<TooltipManager>.Instance.Show("Tooltip.EmptyBox", _tooltipPosition.position, new Vector2(0.5f, 0f));
					break;
				case RewardButtonState.Closed_Unlockable:
					THUtils.Singleton<RewardBoxPopup>.Instance.Show(box, _index, null, true, true);
					break;
				case RewardButtonState.Closed_OtherUnlocking:
				case RewardButtonState.DuringUnlock:
					// Tutorial boxes ignore clicks while waiting or unlocking.
					if (box.BoxType == Google2u.GSBoxConfig.rowIds.Tutorial)
					{
						return;
					}
					THUtils.Singleton<RewardBoxPopup>.Instance.Show(box, _index, null, true, false);
					break;
				case RewardButtonState.Unlocked:
					RewardBoxesInventory.Instance.OpenBox(false, _index);
					break;
			}
		}

		private void UpdateGraphics()
		{
			var box = RewardBoxesInventory.Instance.RewardBoxes[_index];

			if (_state != RewardButtonState.Empty)
			{
				// The empty state skips the sprite lookup, because an empty slot has no box type
				// to show.
				_image_boxSprite.sprite = ScriptableSingleton<RewardBoxSettings>.Instance.GetRewardBoxSprite(box.BoxType);
			}

			// Every redraw starts from the default layout, and each state case then changes only
			// what differs from it.
			_background.alpha = 1.0f;
			_totalOpenTimeText.enabled = false;
			_bgEmpty.SetActive(false);
			_bgNormal.SetActive(true);
			_bgUnlocking.SetActive(false);
			_bgActive.SetActive(false);
			_boxShine.SetActive(false);

			switch (_state)
			{
				case RewardButtonState.Empty:
					_image_boxSprite.enabled = false;
					_countdownText.enabled = false;
					_startUnlockText.enabled = false;
					_countdownText.enabled = false;
					_openBoxText.enabled = false;
					_waitForOtherBoxText.enabled = false;
					_slotEmptyText.enabled = true;
					_countdownParent.SetActive(false);

					_bgNormal.SetActive(false);
					_bgEmpty.SetActive(true);
					break;
				case RewardButtonState.Closed_OtherUnlocking:
					_image_boxSprite.enabled = true;
					_countdownText.enabled = false;
					_startUnlockText.enabled = false;
					_countdownText.enabled = false;
					_openBoxText.enabled = false;
					_waitForOtherBoxText.enabled = true;
					_slotEmptyText.enabled = false;
					_countdownParent.SetActive(false);
					_totalOpenTimeText.enabled = true;
					_totalOpenTimeText.text = TimeSpan.FromSeconds(box.TotalOpenTime).ToReadable(false, false);
					break;
				case RewardButtonState.Closed_Unlockable:
					_image_boxSprite.enabled = true;
					_countdownText.enabled = false;
					_startUnlockText.enabled = true;
					_countdownText.enabled = false;
					_openBoxText.enabled = false;
					_waitForOtherBoxText.enabled = false;
					_slotEmptyText.enabled = false;
					_countdownParent.SetActive(false);
					_totalOpenTimeText.enabled = true;
					_totalOpenTimeText.text = TimeSpan.FromSeconds(box.TotalOpenTime).ToReadable(false, false);
					break;
				case RewardButtonState.DuringUnlock:
					_image_boxSprite.enabled = true;
					_countdownText.enabled = false;
					_startUnlockText.enabled = false;
					_countdownText.enabled = true;
					_openBoxText.enabled = false;
					_waitForOtherBoxText.enabled = false;
					_slotEmptyText.enabled = false;
					_countdownParent.SetActive(true);

					_bgNormal.SetActive(false);
					_bgUnlocking.SetActive(true);
					break;
				case RewardButtonState.Unlocked:
					_image_boxSprite.enabled = true;
					_countdownText.enabled = false;
					_startUnlockText.enabled = false;
					_countdownText.enabled = false;
					_openBoxText.enabled = true;
					_waitForOtherBoxText.enabled = false;
					_slotEmptyText.enabled = false;
					_countdownParent.SetActive(false);

					_bgNormal.SetActive(false);
					_bgActive.SetActive(true);
					_boxShine.SetActive(true);
					break;
			}
		}

		private bool UpdateRewardButtonState()
		{
			var box = RewardBoxesInventory.Instance.RewardBoxes[_index];
			RewardButtonState newState;

			// A null entry is treated the same as an empty box.
			if (box == null || box.IsEmptyBox)
			{
				newState = RewardButtonState.Empty;
				_imageAnimator.SetBool("empty", true);
			}
			else
			{
				// TimeRemaining is 0 for unlocked boxes, so they land here, as do boxes whose
				// timer has run out.
				if (box.TimeRemaining <= 0)
				{
					// The tutorial is told only on the transition into Unlocked, because _state
					// still holds the previous value at this point.
					if (_state != RewardButtonState.Unlocked)
					{
						THUtils.Singleton<TutorialManager>.Instance.OnBoxOpenReady();
					}
					newState = RewardButtonState.Unlocked;
					_imageAnimator.SetBool("ready", true);
				}
				else //unlocking
				{
					_imageAnimator.SetBool("ready", false);
					// A box that has not started opening reports float.MaxValue, so it always
					// reaches this branch.
					if (RewardBoxesInventory.Instance.SelectedBoxIndex == _index)
					{
						newState = RewardButtonState.DuringUnlock;
					}
					else if (RewardBoxesInventory.Instance.SelectedBoxIndex >= 0 && RewardBoxesInventory.Instance.CurrentBox.TimeRemaining > 0)
					{
						newState = RewardButtonState.Closed_OtherUnlocking;
					}
					else
					{
						newState = RewardButtonState.Closed_Unlockable;
					}
				}

				if (box.New)
				{
					_imageAnimator.SetTrigger("prime");
				}
				else
				{
					_imageAnimator.SetBool("empty", false);
				}
			}

			if (_useDebugState)
			{
				newState = _debuState;
			}

			// The true result tells the caller a redraw is needed.
			if (newState != _state)
			{
				_state = newState;
				return true;
			}
			return false;
		}

		private void SelectThis()
		{
			// Once the inventory's selected index equals this slot, UpdateRewardButtonState shows
			// it as DuringUnlock for as long as time remains.
			RewardBoxesInventory.Instance.SelectBox(_index);
		}
	} 
}
