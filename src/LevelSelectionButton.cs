/*
 * A world-map level button in Unity UI shows a level's number and length, a progress fill, friend
 * avatars and an optional reward chest, and sends a click on to the run tab. Assigning LevelNumber
 * drives InitLevelStuff, which derives the length through DifficultyManager and picks the chest
 * from the area box config. One static field is shared by every instance and tracks the
 * highlighted button: SetHighlight turns the previous one off before claiming it, and the
 * SelectedanimalChanged subscription refreshes the icon only on that button. Awake caches the
 * Button and Animator that most other methods use, so it has to run first.
 */
using Google2u;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityQuery;
using _WildCity.Rewards;

public class LevelSelectionButton : MonoBehaviour
{
	/// <summary>
	/// Holds the last button given true by SetHighlight; SetHighlight(false) leaves it unchanged.
	/// </summary>
	private static LevelSelectionButton _highlightedButton;

	[SerializeField]
	private GameObject[] _stars;

	/// <summary>
	/// Index 0 serves every orientation except Right, which uses index 1, so two entries are
	/// expected.
	/// </summary>
	[SerializeField]
	private GameObject[] _highlight;

	[SerializeField]
	private GameObject _chest;

	[SerializeField]
	private RectTransform _facebookFriendDisplay;

	[SerializeField]
	private Image[] _facebookFriends;

	[SerializeField]
	private Image _progressBar;

	[SerializeField]
	private Image _progressBarWon;

	public Text _LevelLengthText;

	public Text _LevelNumberText;

	private Button _button;

	private int _levelNumber;

	private int _length;

	private RectTransform _rectTransfrom;

	/// <summary>
	/// The authored x offset of the friend display, captured on first use and mirrored by
	/// orientation.
	/// </summary>
	private float _facebookFriendPos;

	/// <summary>
	/// Next free slot in _facebookFriends; ClearFriends resets it to 0.
	/// </summary>
	private int _facebookFriendIndex;

	private Animator _animator;

	[SerializeField]
	private string animatorStateNormal = "WorldmapButtonNormal";

	[SerializeField]
	private string animatorStateHighlight = "ButtonPulsing";

	[SerializeField]
	private string animatorStateEmphasizedHighlight = "WorldMapButtonAppear";

	public static LevelSelectionButton HighlightedButton
	{
		get
		{
			return LevelSelectionButton._highlightedButton;
		}
	}

	public RectTransform Footsteps
	{
		get;
		set;
	}

	public RectTransform RectTransfrom
	{
		get
		{
			return this._rectTransfrom;
		}
	}

	public LevelSelectionMenu.HorizontalOrientation HorizontalOrientation
	{
		get;
		private set;
	}

	public bool IsEnabled
	{
		get
		{
			return this._button.IsInteractable();
		}
	}

	public int LevelNumber
	{
		get
		{
			return this._levelNumber;
		}
		// Every assignment recomputes the texts and the chest, even when the value is unchanged.
		set
		{
			this._levelNumber = value;
			this.InitLevelStuff();
		}
	}

	private void Awake()
	{
		this._rectTransfrom = base.GetComponent<RectTransform>();
		this._button = base.GetComponent<Button>();
		this._button.onClick.AddListener(this.ButtonClicked);
		this._animator = base.GetComponent<Animator>();
		PlayerInventory.SelectedanimalChanged += this.PlayerInventoryOnSelectedanimalChanged;
	}

	public void OnDestroy()
	{
		PlayerInventory.SelectedanimalChanged -= this.PlayerInventoryOnSelectedanimalChanged;
	}

	private void PlayerInventoryOnSelectedanimalChanged()
	{
		if (LevelSelectionButton._highlightedButton == this)
		{
			// Uses the same index choice as SetHighlight, so it updates the image that is actually
			// shown.
			int highlightIndex = (this.HorizontalOrientation != LevelSelectionMenu.HorizontalOrientation.Right) ? 0 : 1;
			this._highlight[highlightIndex].GetComponent<Image>().sprite = THUtils.ScriptableSingleton<AnimalPrefabSettings>.Instance.GetMapIconSprite(PlayerInventory.SelectedAnimalType);
		}
	}

	public void SetStars(int count)
	{
	}

	public void SetPosition(LevelSelectionMenu.HorizontalOrientation orientation)
	{
		this.HorizontalOrientation = orientation;
		// The field is only captured while it is 0 or less. With an authored x of 40, Right gives
		// 40 and other orientations give -40.
		if (this._facebookFriendPos <= 0f)
		{
			this._facebookFriendPos = this._facebookFriendDisplay.anchoredPosition.x;
		}
		if (orientation == LevelSelectionMenu.HorizontalOrientation.Right)
		{
			this._facebookFriendDisplay.anchoredPosition = this._facebookFriendDisplay.anchoredPosition.WithX(this._facebookFriendPos);
		}
		else
		{
			this._facebookFriendDisplay.anchoredPosition = this._facebookFriendDisplay.anchoredPosition.WithX(-this._facebookFriendPos);
		}
	}

	public void ClearFriends()
	{
		this._facebookFriendIndex = 0;
		for (int i = 0; i < this._facebookFriends.Length; i++)
		{
			Image image = this._facebookFriends[i];
			if (image == null)
			{
				Debug.LogError("EMPTY!!!!!", this);
				continue;
			}
			image.gameObject.SetActive(false);
		}
	}

	public void AddFriend(Sprite avatar)
	{
		// Unity's overloaded equality makes this true after destruction, so an avatar that arrives
		// late is ignored.
		if (this == null || base.gameObject == null)
		{
			return;
		}
		if (this._facebookFriendIndex >= this._facebookFriends.Length)
		{
			return;
		}
		// A null slot still uses up its index, so that avatar is dropped rather than moved to the
		// next slot.
		if (this._facebookFriends[this._facebookFriendIndex] == null)
		{
			this._facebookFriendIndex++;
			return;
		}
		this._facebookFriends[this._facebookFriendIndex].sprite = avatar;
		this._facebookFriends[this._facebookFriendIndex].gameObject.SetActive(true);
		this._facebookFriendIndex++;
	}

	public void Enable()
	{
		this._button.interactable = true;
		this._progressBar.fillAmount = 0f;
		this._progressBarWon.fillAmount = 1f;
	}

	public void Disable()
	{
		this._button.interactable = false;
		this._progressBar.fillAmount = 0f;
		this._progressBarWon.fillAmount = 0f;
	}

	public void SetProgress(float f)
	{
		this._progressBarWon.fillAmount = 0f;
		this._progressBar.fillAmount = f;
	}

	public void SetHighlight(bool enable, bool emphasized = false)
	{
		int highlightIndex = (this.HorizontalOrientation != LevelSelectionMenu.HorizontalOrientation.Right) ? 0 : 1;
		if (enable)
		{
			// The previous holder has both images hidden, then a recursive call with false returns
			// its animator to the normal state. If it is this button, the lines below turn it back
			// on.
			if (LevelSelectionButton._highlightedButton != null)
			{
				LevelSelectionButton._highlightedButton._highlight[0].SetActive(false);
				LevelSelectionButton._highlightedButton._highlight[1].SetActive(false);
				LevelSelectionButton._highlightedButton.SetHighlight(false, false);
			}
			LevelSelectionButton._highlightedButton = this;
			this._highlight[highlightIndex].GetComponent<Image>().sprite = THUtils.ScriptableSingleton<AnimalPrefabSettings>.Instance.GetMapIconSprite(PlayerInventory.SelectedAnimalType);
		}
		this._highlight[highlightIndex].SetActive(enable);
		// (index + 1) % 2 picks the other image: 0 gives 1 and 1 gives 0.
		this._highlight[(highlightIndex + 1) % 2].SetActive(false);
		string stateName;
		if (enable)
		{
			if (emphasized)
			{
				stateName = this.animatorStateEmphasizedHighlight;
			}
			else
			{
				stateName = this.animatorStateHighlight;
			}
		}
		else
		{
			stateName = this.animatorStateNormal;
		}
		this._animator.Play(stateName);
	}

	private void InitLevelStuff()
	{
		// The caches are cleared before and after so values computed under the temporary override
		// don't leak. For example, level 5 with a max of 20 gives a factor of 0.25.
		DifficultyManager.ClearCachedValues();
		DifficultyManager.DifficultyFactorEditorOverride = (float)this.LevelNumber / THUtils.ScriptableSingleton<DifficultySettings>.Instance.MaxDifficultyInLevel;
		this._length = DifficultyManager.GetLevelLengthForLevel(this.LevelNumber);
		DifficultyManager.DifficultyFactorEditorOverride = null;
		DifficultyManager.ClearCachedValues();
		// LevelNumber is 0-based, and the label shows it 1-based.
		this._LevelNumberText.text = (this.LevelNumber + 1).ToString();
		this._LevelLengthText.text = this._length.ToString();
		// The cycle length is the last row's unlock level plus 1. If the last row is 9, the cycle
		// is 10 and level 23 falls at position 3.
		int levelInCycle = this.LevelNumber % (GSAreaBoxConfig.Instance.Rows[GSAreaBoxConfig.Instance.Rows.Count - 1]._UnlockAfterLevel + 1);
		this._chest.SetActive(false);
		for (int i = 0; i < GSAreaBoxConfig.Instance.Rows.Count; i++)
		{
			GSAreaBoxConfigRow row = GSAreaBoxConfig.Instance.Rows[i];
			if (row._UnlockAfterLevel == levelInCycle)
			{
				this._chest.GetComponentInChildren<Image>(true).sprite = THUtils.ScriptableSingleton<RewardBoxSettings>.Instance.GetRewardBoxSprite((GSBoxConfig.rowIds)Enum.Parse(typeof(GSBoxConfig.rowIds), row._BoxType));
				this._chest.SetActive(true);
				// Clearing the listeners first keeps reassignments from stacking handlers. The
				// delegate captures the matched row.
				this._chest.GetComponent<Button>().onClick.RemoveAllListeners();
				this._chest.GetComponent<Button>().onClick.AddListener(delegate()
				{
					RewardBox rewardBox = RewardBoxFactory.CreateGenericRewardBox(row._BoxType, 0, true);
					THUtils.Singleton<RewardBoxPopup>.Instance.Show(rewardBox, -1, null, false, false);
				});
				break;
			}
		}
	}

	private void ButtonClicked()
	{
		// The static level is set before the tab switch so the run tab sees this level.
		LevelSelectionMenu.LevelNumber = this.LevelNumber;
		this.SetHighlight(true, false);
		THUtils.Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_RUN, false);
	}

	/// <summary>
	/// Normal, highlighted and disabled all get the same color, so the button looks the same
	/// whether or not it is interactable.
	/// </summary>
	private void SetColor(Color c)
	{
		ColorBlock colors = this._button.colors;
		colors.normalColor = c;
		colors.highlightedColor = c;
		colors.disabledColor = c;
		this._button.colors = colors;
	}
}
