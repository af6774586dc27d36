/*
 * Controls the main menu's five side-by-side tabs, their tab buttons and swipe navigation. Tabs
 * sit one canvas width apart around the run tab, and Update eases the holder's X toward _targetX.
 * GoToTab sets that target from an index, and the pointer handlers move it during a swipe. Pointer
 * down arms a possible swipe, move decides between swipe, vertical scroll or animal rotation, and
 * pointer up snaps to a tab. A tab change updates button visuals, swaps which tab's animators are
 * enabled, raises SwitchToTab and runs tutorial and tracking calls.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using THUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityQuery;

public class MainMenuController : Singleton<MainMenuController>
{
	/// <summary>
	/// Raised with the new index by GoToTab and by a swipe that ends on another tab, but not by
	/// ForceSelectTabButton.
	/// </summary>
	public event Action<int> SwitchToTab;

	/// <summary>
	/// Index order matches _menuTabs, _menuTabButton and _tabPositions; the run tab is the centre
	/// one, at holder X 0.
	/// </summary>
	public const int MENU_TAB_SHOP = 0;
	public const int MENU_TAB_COLLECTION = 1;
	public const int MENU_TAB_RUN = 2;
	public const int MENU_TAB_MAP = 3;
	public const int MENU_TAB_LEADERBOARD = 4;

	[SerializeField]
	private List<MenuTab> _menuTabs;

    [SerializeField]
    private List<MenuTabButton> _menuTabButton;

	[SerializeField]
	private GameObject[] _enableOnAwake;

    [SerializeField]
    private GameObject _startButton;

    [SerializeField]
    private RectTransform _childTransform;

    [SerializeField]
    private RectTransform _tabHolder;

    [SerializeField]
    public float TransitionDuration = 0.3f;

    [SerializeField]
    private Color _normalIconColor;

    [SerializeField]
    private Color _activeIconColor;
    
    /// <summary>
    /// While any of these objects is active, a pointer down does not start a swipe.
    /// </summary>
    [SerializeField]
    private GameObject[] _popupPanelsBlockingSwipe;

    /// <summary>
    /// A pointer down whose topmost raycast hit is this graphic rotates the animal model instead of
    /// swiping.
    /// </summary>
    [SerializeField]
    private Graphic _animalTouchGraphic;
    
    private bool _transitionInProgress;

	/// <summary>
	/// Holder X to move toward: 0 shows the run tab, and each higher tab index is one _width lower.
	/// </summary>
	private float _targetX;

	private float _velocity;

	private bool _swipeInProgress;

	/// <summary>
	/// Set on pointer down and kept until the move handler either starts a swipe or cancels it for
	/// vertical motion.
	/// </summary>
	private bool _couldBeSwipe;

	private Vector2 _lastLocalPoint;
	private Vector2 _touchStartPos;
	private float _swipeStartTime;
	private RectTransform _canvasRect;
	private float _width;
	/// <summary>
	/// Holder X for each tab index: shop +2 widths, collection +1, run 0, map -1, leaderboard -2.
	/// </summary>
	private float[] _tabPositions;
	private float _menuStartPos;
	private bool _animalTouch;
	private float _animalRotateDist;
	/// <summary>
	/// Lets the toggle listener tell changes made by AnimateMenuTabButton apart from user taps, so
	/// those changes do not call GoToTab again.
	/// </summary>
	private bool _settingTabToggle;

	private List<LayoutElement> _tabLayoutElements = new List<LayoutElement>();

	public bool SwipeInProgress
	{
		get { return _swipeInProgress; }
	}

	private int _currentTabIndex;
	private List<Animator[]> _animators = new List<Animator[]>();

	public int CurrentTabIndex
	{
		get { return _currentTabIndex; }
		// Disables and stops the old tab's animators and enables the new tab's. Indices outside
		// the list skip this, and before Awake fills _animators only the index is stored.
		private set
		{
			if (_animators.Count > 0)
			{
				Animator[] animators;

				if (_currentTabIndex >= 0 && _currentTabIndex < _animators.Count)
				{
					animators = _animators[_currentTabIndex];

					for (int i = 0; i < animators.Length; i++)
					{
						if (animators[i] != null)
						{
							animators[i].Stop();
							animators[i].enabled = false;
						}
					}
				}
				
				if (value >= 0 && value < _animators.Count)
				{
					animators = _animators[value];

					for (int i = 0; i < animators.Length; i++)
					{
						if (animators[i] != null)
						{
							animators[i].enabled = true;
						}
					}
				}
			}
			
			_currentTabIndex = value;
		}
	}

	public bool IsMenuNavigationActive { get; private set; }

	protected override void Awake()
	{
		// Runs before _animators is filled, so only the index changes here; the loop below
		// disables the other tabs' animators directly.
		CurrentTabIndex = MENU_TAB_RUN;
        _menuTabButton[CurrentTabIndex].IconRectTransform.DOAnchorPosY(26, 0);
		base.Awake();

		for (int i = 0; i < _enableOnAwake.Length; i++)
		{
			var go = _enableOnAwake[i];
			go.SetActive(true);
		}

		for (int i = 0; i < _menuTabs.Count; i++)
		{
			var menuTab = _menuTabs[i];
			var animators = menuTab.GetComponentsInChildren<Animator>(true);

			if (i != CurrentTabIndex)
			{
				for (int j = 0; j < animators.Length; j++)
				{
					var animator = animators[j];
					animator.enabled = false;
				}
			}

			_animators.Add(animators);
		}
	}

	private void Start()
	{
		_canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
		ResizeMenuTabs();
		_transitionInProgress = false;

        for (int i = 0; i < _menuTabButton.Count; i++)
        {
            var menuTabButton = _menuTabButton[i];
            var layoutElement = menuTabButton.GetComponent<LayoutElement>();
            _tabLayoutElements.Add(layoutElement);

            int buttonTabIndex = i;
            menuTabButton.Toggle.onValueChanged.AddListener(isOn =>
            {
                // Ignores isOn false and changes made while _settingTabToggle is set.
                if (isOn && !_settingTabToggle)
                {
                    GoToTab(buttonTabIndex);
                }
            });
        }
        
		CustomTouchInputModule.Instance.Move += InstanceOnMove;
		CustomTouchInputModule.Instance.PointerDown += InstanceOnPointerDown;
		CustomTouchInputModule.Instance.PointerUp += InstanceOnPointerUp;
		
        DeviceChange.OnOrientationChange += DeviceChangeOnOnOrientationChange;
		DeviceChange.OnResolutionChange += DeviceChangeOnOnResolutionChange;
	}

	protected override void OnDestroy()
	{
		if (CustomTouchInputModule.Instance != null)
		{
			CustomTouchInputModule.Instance.Move -= InstanceOnMove;
			CustomTouchInputModule.Instance.PointerDown -= InstanceOnPointerDown;
			CustomTouchInputModule.Instance.PointerUp -= InstanceOnPointerUp;
		}

		DeviceChange.OnOrientationChange -= DeviceChangeOnOnOrientationChange;
		DeviceChange.OnResolutionChange -= DeviceChangeOnOnResolutionChange;
		base.OnDestroy();
	}

    public void OnEnable()
    {
        for (int i = 0; i < _menuTabButton.Count; i++)
        {
            var menuTabButton = _menuTabButton[i];

            if (i == CurrentTabIndex)
            {
                menuTabButton.Icon.color = _activeIconColor;
            }
            else // quirk: while color is instantly set, alpha fade has to be forced
            {
                menuTabButton.Text.CrossFadeAlpha(0.0f, 0f, true);
            }
        }
    }
    
	void Update()
    {
		Vector2 pos = _tabHolder.anchoredPosition;

		// During a swipe the holder follows the finger exactly; otherwise SmoothDamp eases it to
		// the target over about TransitionDuration seconds.
		if (SwipeInProgress)
		{
			pos.x = _targetX;
		}
		else
		{
			pos.x = Mathf.SmoothDamp(pos.x, _targetX, ref _velocity, TransitionDuration);
		}

		_tabHolder.anchoredPosition = pos;
	}

	public MenuTab GetTab(int index)
	{
		return _menuTabs[index];
	}

	/// <summary>
	/// Returns at once for the current tab, so popups, events and tutorial calls below run only on
	/// a real change.
	/// </summary>
	public void GoToTab(int newTabIndex, bool instantMove = false)
	{
		if (CurrentTabIndex == newTabIndex)
		{
			return;
		}
		
		AnimalInfoPopup.Instance.Hide();
		PowerupInfoPopup.Instance.Hide();

		// Example: with width 1080, the shop tab (0) gives (2-0)*1080 = 2160 and the map tab (3)
		// gives -1080.
		_targetX = (MENU_TAB_RUN - newTabIndex) * _width;

		if (instantMove)
		{
			var pos = _tabHolder.anchoredPosition;
			pos.x = _targetX;
			_tabHolder.anchoredPosition = pos;
		}

		// Must run before CurrentTabIndex changes, because it reads the old index to reset the
		// previous button.
		AnimateMenuTabButton(newTabIndex);
		CurrentTabIndex = newTabIndex;

		OnSwitchToTab(newTabIndex);

		CheckTabIndexTutorial(newTabIndex);

		NotificationsManager.Instance.Hide(false);
		_transitionInProgress = true;
		this.DelayExec(TransitionDuration, () =>
		{
			_transitionInProgress = false;
		});
	}

	public void HideAllTabs()
	{
		for (int i = 0; i < _menuTabs.Count; i++)
		{
			var menuTab = _menuTabs[i];
			menuTab.gameObject.SetActive(false);
		}
	}
	
	public void OnOpenSettings()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ui:open:settings");
		_WildCity.TrackingHandler.TrackEvent("ui","open", "settings");
	}

	/// <summary>
	/// Updates button visuals and animators only, without moving the holder, raising SwitchToTab or
	/// running tutorial and tracking calls.
	/// </summary>
	public void ForceSelectTabButton(int newTabIndex)
	{
		if (CurrentTabIndex == newTabIndex)
		{
			return;
		}

		AnimateMenuTabButton(newTabIndex);
		CurrentTabIndex = newTabIndex;
	}
	
	protected virtual void OnSwitchToTab(int index)
	{
		var handler = SwitchToTab;
		if (handler != null)
		{
			handler(index);
		}
	}

	public void ResizeMenuTabs()
	{
		// Each tab is as wide as the canvas and offset by (i - MENU_TAB_RUN) widths, so with width
		// 1080 the shop tab sits at -2160 and the leaderboard at +2160.
		_width = _canvasRect.sizeDelta.x;

		for (int i = 0; i < _menuTabs.Count; i++)
		{
			MenuTab menuTab = _menuTabs[i];
			menuTab.RectTransform.sizeDelta = menuTab.RectTransform.sizeDelta.WithX(_width);
			menuTab.RectTransform.anchoredPosition = menuTab.RectTransform.anchoredPosition.WithX((i - MENU_TAB_RUN) * _width);
		}

		// These are the negated tab offsets, so for the tab on screen the holder X plus that tab's
		// offset is 0.
		_tabPositions = new float[]
		{
			_width * 2,
			_width,
			0,
			-_width,
			-_width * 2
		};
	}

	private void DeviceChangeOnOnResolutionChange(Vector2 resolution)
	{
		ResizeMenuTabs();
	}

	private void DeviceChangeOnOnOrientationChange(DeviceOrientation deviceOrientation)
	{
		ResizeMenuTabs();
	}

	private void InstanceOnPointerUp(PointerEventData pointerEventData)
	{
		// A forced dialog leaves swipe state untouched, but the animal rotation below still ends.
		bool hasDialogForced = false;

		if (CustomTouchInputModule.Instance != null)
		{
			hasDialogForced = CustomTouchInputModule.Instance.ForceOnlyInteractWithThisObject != null;
		}

		if (PlayerInventory.HasLoaded && !hasDialogForced)
		{
			// Snaps to a tab at most one step from the current one; a different tab gets the same
			// button, event and tutorial handling as GoToTab.
			if (SwipeInProgress)
			{
				int newTabIndex;
				_targetX = CheckNewPosition(_tabPositions, _menuStartPos, _targetX, out newTabIndex);

				if (newTabIndex != CurrentTabIndex)
				{
					AnimateMenuTabButton(newTabIndex);
					CurrentTabIndex = newTabIndex;
					OnSwitchToTab(newTabIndex);
					CheckTabIndexTutorial(newTabIndex);
				}
			}
			

			if (SwipeInProgress)
			{
				EventSystem.current.SetSelectedGameObject(null);
			}

			_swipeInProgress = false;
			_couldBeSwipe = false;
		}

		if (_animalTouch)
		{
			MenuRotateAnimal.Instance.CustomRotateEnd(_touchStartPos.x - pointerEventData.position.x);
			// Less than 5 pixels of total horizontal movement counts as a tap on the animal and
			// makes it jump.
			if (_animalRotateDist < 5.0f)
			{
				PlayerAnimalMenuModelLoader.Instance.DoJump();
			}
		}
		_animalTouch = false;
	}

    private void CheckTabIndexTutorial(int newTabIndex)
    {
        switch (newTabIndex)
        {
            case MENU_TAB_SHOP:
                TutorialManager.Instance.OnOpenShop();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ui:open:shop", 1f);
				_WildCity.TrackingHandler.TrackEvent("ui", "open", "shop");
				break;
            case MENU_TAB_COLLECTION:
                TutorialManager.Instance.OnOpenCollection();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ui:open:inventory", 1f);
				_WildCity.TrackingHandler.TrackEvent("ui", "open", "inventory");
				break;
            case MENU_TAB_LEADERBOARD:
                TutorialManager.Instance.OnOpenLeaderboard();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("ui:open:leaderboards", 1f);
				_WildCity.TrackingHandler.TrackEvent("ui", "open", "leaderboard");
				break;
        }
    }

    /// <summary>
    /// A drag of more than 100 units from the start position moves one tab: to a smaller X gives
    /// the next index, to a larger X the previous, within array bounds; a shorter drag snaps back.
    /// Example: starting at 0 on the run tab and dragging to -150 gives index 3 and returns -width.
    /// </summary>
    private float CheckNewPosition(float[] tabPositions, float menuStartPos, float targetX, out int newTabIndex)
	{
		newTabIndex = CurrentTabIndex;
		if (Mathf.Abs(menuStartPos - targetX) > 100)
		{
			if (targetX < menuStartPos && CurrentTabIndex < tabPositions.Length - 1)
			{
				newTabIndex = CurrentTabIndex + 1;
			}
			if (targetX > menuStartPos && CurrentTabIndex > 0)
			{
				newTabIndex = CurrentTabIndex - 1;
			}
		}

		return tabPositions[newTabIndex];
	}

	private void InstanceOnPointerDown(PointerEventData pointerEventData)
	{
		bool hasDialogForced = false;

		if (CustomTouchInputModule.Instance != null)
		{
			// Besides a forced dialog, any active blocking popup panel also stops a new swipe from
			// starting.
			hasDialogForced = CustomTouchInputModule.Instance.ForceOnlyInteractWithThisObject != null || _popupPanelsBlockingSwipe.Any(o => o != null && o.activeSelf);
		}

		if (PlayerInventory.HasLoaded && !hasDialogForced && !_couldBeSwipe)
		{
			_touchStartPos = pointerEventData.position;
			_menuStartPos = _targetX;
			_couldBeSwipe = true;
			List<RaycastResult> raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointerEventData, raycastResults);
			if (raycastResults.Count > 0)
			{
				if (raycastResults[0].gameObject == _animalTouchGraphic.gameObject)
				{
					_animalRotateDist = 0;
					_animalTouch = true;
				}
			}
		}
	}

	private void InstanceOnMove(PointerEventData pointerEventData)
	{
		bool hasDialogForced = false;

		if (CustomTouchInputModule.Instance != null)
		{
			hasDialogForced = CustomTouchInputModule.Instance.ForceOnlyInteractWithThisObject != null;
		}

		if (PlayerInventory.HasLoaded && !hasDialogForced)
		{
			if (_couldBeSwipe)
			{
				// While rotating the animal, each move sends the horizontal change since the last
				// event, adds its size to the tap-check distance and moves the reference point; no
				// swipe is considered.
				if (_animalTouch)
				{
					MenuRotateAnimal.Instance.CustomRotate(_touchStartPos.x - pointerEventData.position.x);
					_animalRotateDist += Mathf.Abs(_touchStartPos.x - pointerEventData.position.x);
					_touchStartPos = pointerEventData.position;
					return;
				}
				float deltaX = Mathf.Abs(pointerEventData.position.x - _touchStartPos.x);
				float deltaY = Mathf.Abs(pointerEventData.position.y - _touchStartPos.y);

				// exceed deadzone - scroll is cancelled, especially when listview is horizontally inside a vertical scroll object
				if (deltaY > EventSystem.current.pixelDragThreshold)
				{
					_couldBeSwipe = false;
				}
				else
				{
					// exceed swipe deadzone - to keep hierarchy of scroll rects implemented by unity scroll rect logic, swipe is cancelled if dragged more on y-axis
					if (deltaX > EventSystem.current.pixelDragThreshold && deltaX > deltaY)
					{
						Vector2 localPoint;
						RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, pointerEventData.position, Camera.main, out localPoint);
						_lastLocalPoint = localPoint;
						_swipeInProgress = true;

						pointerEventData.Use();

						_couldBeSwipe = false;
					}
				}
			}
			else if (SwipeInProgress)
			{
				pointerEventData.Use();
				EventSystem.current.SetSelectedGameObject(null);

				Vector2 localPoint;

				RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, pointerEventData.position, Camera.main, out localPoint);

				// Adds the canvas-space horizontal movement since the last event, so the holder
				// tracks the finger in canvas units rather than screen pixels.
				_targetX += localPoint.x - _lastLocalPoint.x;

				// add third to limit swipe target if overswipe
				var limitSwipe = _width * 2 + _width / 3;
				// Example: width 1080 gives a limit of 2160 + 360 = 2520 on either side, a third
				// of a tab past the outermost tabs.
				_targetX = Mathf.Clamp(_targetX, -limitSwipe, limitSwipe);

				_lastLocalPoint = localPoint;
			}
		}
	}

    /// <summary>
    /// After 0.1 s selects the start button, but only on the run tab; it also collapses the bar and
    /// marks navigation inactive.
    /// </summary>
    private void CloseNavigationBar()
    {
        this.DelayExec(0.1f,
            () =>
            {
                switch (CurrentTabIndex)
                {
                    case MENU_TAB_SHOP:
                        break;

                    case MENU_TAB_COLLECTION:
                        break;

                    case MENU_TAB_RUN:
                        EventSystem.current.SetSelectedGameObject(_startButton);
                        break;

                    case MENU_TAB_MAP:
                        break;

                    case MENU_TAB_LEADERBOARD:
                        break;
                }
            });

        ScaleMenuBar(0);
        IsMenuNavigationActive = false;
    }

    private void ScaleMenuBar(int target)
    {
        // Tweens the bar's height above a base of 195 toward target, so 0 gives height 195 and 100
        // gives 295.
        DOTween.To(() => _childTransform.sizeDelta.y - 195, x => _childTransform.sizeDelta = _childTransform.sizeDelta.WithY(195 + x), target, 0.2f);
    }

    private void FocusTabNavigation()
    {
        EventSystem.current.SetSelectedGameObject(_menuTabButton[CurrentTabIndex].gameObject);
        IsMenuNavigationActive = true;
        ScaleMenuBar(100);
    }

    private void AnimateMenuTabButton(int newTabIndex)
    {
        float time = 0.3f;

        // Over 0.3 s the old button shrinks to 200 wide and the new one grows to 280. The new icon
        // rises to 26, its label fades in and its icon turns the active colour, while the old
        // button reverses these.
        _tabLayoutElements[CurrentTabIndex].DOPreferredSize(new Vector2(200f, 200f), time);
        _tabLayoutElements[newTabIndex].DOPreferredSize(new Vector2(280f, 200f), time);

        var newMenuTabButton = _menuTabButton[newTabIndex];
        var oldMenuTabButton = _menuTabButton[CurrentTabIndex];
        // The flag brackets the assignment so the toggle listener does not call GoToTab back into
        // this method.
        _settingTabToggle = true;
        newMenuTabButton.Toggle.isOn = true;
        _settingTabToggle = false;

        newMenuTabButton.IconRectTransform.DOAnchorPosY(26, time);
        oldMenuTabButton.IconRectTransform.DOAnchorPosY(0, time);

        newMenuTabButton.Text.CrossFadeAlpha(1, time, false);
        oldMenuTabButton.Text.CrossFadeAlpha(0, time, false);

        newMenuTabButton.Icon.DOColor(_activeIconColor, time);
        oldMenuTabButton.Icon.DOColor(_normalIconColor, time);
    }

    private void SwipeRight()
    {
        if (CurrentTabIndex < _menuTabs.Count - 1)
        {
            GoToTab(CurrentTabIndex + 1);
        }
    }

    private void SwipeLeft()
    {
        if (CurrentTabIndex > 0)
        {
            GoToTab(CurrentTabIndex - 1);
        }
    }
}
