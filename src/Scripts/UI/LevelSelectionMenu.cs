using System;
using System.Collections.Generic;
using CloudOnce;
using DG.Tweening;
using Facebook.Unity;
using PathologicalGames;
using THUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityQuery;
using _WildCity.Rewards;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.GraphicsSections;
using Object = UnityEngine.Object;

public class LevelSelectionMenu : Singleton<LevelSelectionMenu>
{
	[Serializable]
	public class EnvironmentSettingParts
	{
		[Serializable]
		public class BiomeTransition
		{
			public BiomeType targetBiomeType;

			public RectTransform streetPiecePrefab;
		}

		public BiomeType biomeType;

		public BiomeTransition[] transitions;

		public RectTransform[] decorationPrefabs;

		public BiomeTransition GetBiomeTransition(BiomeType type)
		{
			for (int i = 0; i < transitions.Length; i++)
			{
				if (transitions[i].targetBiomeType == type)
				{
					return transitions[i];
				}
			}
			return null;
		}
	}

	public enum HorizontalOrientation
	{
		Left,
		Right
	}

	private static int _levelNumber = 0;

	public EnvironmentSettingParts[] environmentSettingParts;

	public readonly Dictionary<BiomeType, EnvironmentSettingParts> settingPartsMap = new Dictionary<BiomeType, EnvironmentSettingParts>();

	[SerializeField]
	private int _backGroundChunkPoolSize = 6;

	[SerializeField]
	private int _streetChunkPoolSize = 6;

	[SerializeField]
	private Transform _buttonContainer;

	[SerializeField]
	private Transform _footstepsContainer;

	[SerializeField]
	private Transform _backgroundContainer;

	[SerializeField]
	private Transform _streetContainer;

	[SerializeField]
	private LevelSelectionButton _buttonPrefab;

	[SerializeField]
	private RectTransform _footstepsPrefab;

	[SerializeField]
	private LevelSelectionBackgroundChunk _backgroundChunkPrefab;

	[SerializeField]
	private LevelSelectionStreetChunk _streetChunkPrefab;

	[SerializeField]
	private int _footstepsRotation = 35;

	[SerializeField]
	private float _footstepsAppearenceDelay = 0.15f;

	[SerializeField]
	private float _backToMenuNewLevelDelay = 1.5f;

	[SerializeField]
	private Transform[] _prespawnedButtons;

	[SerializeField]
	private Transform[] _prespawnedFootsteps;

	private bool _init = true;

	private LinkedList<RectTransform> _buttons = new LinkedList<RectTransform>();

	private LinkedList<RectTransform> _footsteps = new LinkedList<RectTransform>();

	private LinkedList<RectTransform> _backgroundChunks = new LinkedList<RectTransform>();

	private LinkedList<RectTransform> _streetChunks = new LinkedList<RectTransform>();

	private Dictionary<int, List<Sprite>> _levelFriendPictures = new Dictionary<int, List<Sprite>>();

	private int _friendScoresReceived;

	private ScrollRect _scrollView;

	private Sequence _sequence;

	private SpawnPool _spawnPool;

	private LevelSelectionButton _lastUnlockedLevelButton;

	private Vector2 _lastPos;

	private float _footstepsAlpha;

	public static bool WonLastLevel;

	public int backgroundChunkHeight = 300;

	private List<uint> _totalLevelLengths = new List<uint>();

	public static event Action SelectedLevelChanged;

	public static int LevelNumber
	{
		get
		{
			return _levelNumber;
		}
		set
		{
			_levelNumber = value;
			OnSelectedLevelChanged();
		}
	}

	public static BiomeType GetBiomeType(int levelNumber)
	{
		BiomeType result = BiomeType.City;
		BiomeTypeFlags biomeFlagsForLevel = BiomeGenerator.Instance.GetBiomeFlagsForLevel(levelNumber - 1);
		if ((biomeFlagsForLevel & BiomeTypeFlags.City) != 0 && (biomeFlagsForLevel & BiomeTypeFlags.Skyscrapers) != 0)
		{
			result = BiomeType.Skyscrapers;
		}
		else if ((biomeFlagsForLevel & BiomeTypeFlags.City) != 0 && (biomeFlagsForLevel & BiomeTypeFlags.Park) != 0)
		{
			result = BiomeType.Park;
		}
		return result;
	}

	protected override void Awake()
	{
		base.Awake();
		FacebookHandler.OnScoresReceived += FacebookHandlerOnOnScoresReceived;
		_scrollView = GetComponentInParent<ScrollRect>();
		((UnityEvent<Vector2>)_scrollView.onValueChanged).AddListener((UnityAction<Vector2>)OnScroll);
		_spawnPool = PoolManager.Pools["ObjectsMenu"];
		_spawnPool.CreatePrefabPool(new PrefabPool(((Component)_buttonPrefab).transform));
		_spawnPool.CreatePrefabPool(new PrefabPool(_footstepsPrefab));
		_spawnPool.CreatePrefabPool(new PrefabPool(((Component)_backgroundChunkPrefab).transform));
		_spawnPool.CreatePrefabPool(new PrefabPool(((Component)_streetChunkPrefab).transform));
		for (int i = 0; i < _prespawnedButtons.Length; i++)
		{
			Transform t = _prespawnedButtons[i];
			_spawnPool.Add(t, ((Object)_buttonPrefab).name);
		}
		for (int j = 0; j < _prespawnedFootsteps.Length; j++)
		{
			Transform t2 = _prespawnedFootsteps[j];
			_spawnPool.Add(t2, ((Object)_footstepsPrefab).name);
		}
		for (int k = 0; k < _backGroundChunkPoolSize; k++)
		{
			LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = Object.Instantiate(_backgroundChunkPrefab);
			_spawnPool.Add(((Component)levelSelectionBackgroundChunk).transform, ((Object)_backgroundChunkPrefab).name);
		}
		for (int l = 0; l < _streetChunkPoolSize; l++)
		{
			LevelSelectionStreetChunk levelSelectionStreetChunk = Object.Instantiate(_streetChunkPrefab);
			_spawnPool.Add(((Component)levelSelectionStreetChunk).transform, ((Object)_streetChunkPrefab).name);
		}
		for (int m = 0; m < environmentSettingParts.Length; m++)
		{
			EnvironmentSettingParts environmentSettingParts = this.environmentSettingParts[m];
			settingPartsMap[environmentSettingParts.biomeType] = environmentSettingParts;
		}
	}

	private void OnScroll(Vector2 pos)
	{
		if (!(_lastPos == pos))
		{
			_lastPos = pos;
			float num = 0f - _scrollView.content.anchoredPosition.y;
			float num2 = 0f - _scrollView.content.anchoredPosition.y + ((RectTransform)((Transform)_scrollView.content).parent).rect.height;
			int num3 = 0;
			bool flag;
			do
			{
				num3++;
				flag = false;
				if (_buttons.First.Value.anchoredPosition.y - (float)backgroundChunkHeight * 2f > num2)
				{
					((Component)_buttons.First.Value).GetComponent<LevelSelectionButton>().Footsteps = null;
					_spawnPool.Despawn(_buttons.First.Value);
					_buttons.RemoveFirst();
					_spawnPool.Despawn(_backgroundChunks.First.Value);
					_backgroundChunks.RemoveFirst();
					_spawnPool.Despawn(_streetChunks.First.Value);
					_streetChunks.RemoveFirst();
					_spawnPool.Despawn(_footsteps.First.Value);
					_footsteps.RemoveFirst();
					flag = true;
				}
				if (_buttons.Last.Value.anchoredPosition.y + HalfBackgroundChunkHeight < num)
				{
					((Component)_buttons.Last.Value).GetComponent<LevelSelectionButton>().Footsteps = null;
					_spawnPool.Despawn(_buttons.Last.Value);
					_buttons.RemoveLast();
					_spawnPool.Despawn(_backgroundChunks.Last.Value);
					_backgroundChunks.RemoveLast();
					_spawnPool.Despawn(_streetChunks.Last.Value);
					_streetChunks.RemoveLast();
					_spawnPool.Despawn(_footsteps.Last.Value);
					_footsteps.RemoveLast();
					flag = true;
				}
				if (_buttons.First.Value.anchoredPosition.y - (float)backgroundChunkHeight < num2)
				{
					float num4 = 0f - _buttons.First.Value.anchoredPosition.x;
					float y = _buttons.First.Value.anchoredPosition.y + (float)backgroundChunkHeight;
					LevelSelectionButton component = ((Component)_spawnPool.Spawn(((Component)_buttonPrefab).transform)).GetComponent<LevelSelectionButton>();
					((Transform)component.RectTransfrom).SetParent(_buttonContainer);
					component.RectTransfrom.anchoredPosition = new Vector2(num4, y);
					((Transform)component.RectTransfrom).localScale = Vector3.one;
					((Transform)component.RectTransfrom).localPosition = ((Transform)component.RectTransfrom).localPosition.SetZ(0f);
					component.LevelNumber = ((Component)_buttons.First.Value).GetComponent<LevelSelectionButton>().LevelNumber + 1;
					component.SetPosition((num4 > 0f) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
					component.ClearFriends();
					if (_levelFriendPictures.ContainsKey(component.LevelNumber))
					{
						for (int i = 0; i < _levelFriendPictures[component.LevelNumber].Count; i++)
						{
							Sprite sprite = _levelFriendPictures[component.LevelNumber][i];
							component.AddFriend(sprite);
						}
					}
					if (component.LevelNumber > CloudVariables.LevelReached + 1)
					{
						component.Disable();
					}
					else
					{
						component.Enable();
					}
					bool flag2 = _levelNumber == component.LevelNumber;
					if (flag2)
					{
						int progress = (int)(CloudVariables.Highscore - _totalLevelLengths[component.LevelNumber - 1]);
						float levelLengthForLevel = DifficultyManager.GetLevelLengthForLevel(component.LevelNumber);
						component.SetProgress((float)progress / levelLengthForLevel);
					}
					component.SetHighlight(flag2);
					_buttons.AddFirst(component.RectTransfrom);
					component.Footsteps = CreateFootsteps(component);
					_footsteps.AddFirst(component.Footsteps);
					((Component)component.Footsteps).gameObject.SetActive(component.IsEnabled);
					LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = CreateBackgroundChunk(component);
					_backgroundChunks.AddFirst(levelSelectionBackgroundChunk.RectTransform);
					LevelSelectionStreetChunk levelSelectionStreetChunk = CreateStreetChunk(component);
					_streetChunks.AddFirst(levelSelectionStreetChunk.RectTransform);
					flag = true;
				}
				if (!(_buttons.Last.Value.anchoredPosition.y - HalfBackgroundChunkHeight > num))
				{
					continue;
				}
				LevelSelectionButton component2 = ((Component)_buttons.Last.Value).GetComponent<LevelSelectionButton>();
				if (component2.LevelNumber != 0)
				{
					float num5 = 0f - _buttons.Last.Value.anchoredPosition.x;
					float y2 = _buttons.Last.Value.anchoredPosition.y - (float)backgroundChunkHeight;
					LevelSelectionButton component3 = ((Component)_spawnPool.Spawn(((Component)_buttonPrefab).transform)).GetComponent<LevelSelectionButton>();
					((Transform)component3.RectTransfrom).SetParent(_buttonContainer);
					component3.RectTransfrom.anchoredPosition = new Vector2(num5, y2);
					((Transform)component3.RectTransfrom).localScale = Vector3.one;
					((Transform)component3.RectTransfrom).localPosition = ((Transform)component3.RectTransfrom).localPosition.SetZ(0f);
					component3.LevelNumber = component2.LevelNumber - 1;
					component3.SetPosition((num5 > 0f) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
					component3.ClearFriends();
					if (_levelFriendPictures.ContainsKey(component3.LevelNumber))
					{
						for (int j = 0; j < _levelFriendPictures[component3.LevelNumber].Count; j++)
						{
							Sprite sprite2 = _levelFriendPictures[component3.LevelNumber][j];
							component3.AddFriend(sprite2);
						}
					}
					if (component3.LevelNumber > CloudVariables.LevelReached + 1)
					{
						component3.Disable();
					}
					else
					{
						component3.Enable();
					}
					bool flag3 = _levelNumber == component3.LevelNumber;
					if (flag3)
					{
						int progress2 = (int)(CloudVariables.Highscore - ((component3.LevelNumber == 0) ? 0u : _totalLevelLengths[component3.LevelNumber - 1]));
						float levelLengthForLevel2 = DifficultyManager.GetLevelLengthForLevel(component3.LevelNumber);
						component3.SetProgress((float)progress2 / levelLengthForLevel2);
					}
					component3.SetHighlight(flag3);
					_buttons.AddLast(component3.RectTransfrom);
					component3.Footsteps = CreateFootsteps(component3);
					_footsteps.AddLast(component3.Footsteps);
					((Component)component3.Footsteps).gameObject.SetActive(component3.IsEnabled);
					LevelSelectionBackgroundChunk levelSelectionBackgroundChunk2 = CreateBackgroundChunk(component3);
					_backgroundChunks.AddLast(levelSelectionBackgroundChunk2.RectTransform);
					LevelSelectionStreetChunk levelSelectionStreetChunk2 = CreateStreetChunk(component3);
					_streetChunks.AddLast(levelSelectionStreetChunk2.RectTransform);
					flag = true;
				}
				else
				{
					return;
				}
			}
			while (flag && num3 < 10);
		}
	}

	private void FacebookHandlerOnOnScoresReceived()
	{
		int received = ++_friendScoresReceived;
		_levelFriendPictures.Clear();
		foreach (RectTransform button in _buttons)
		{
			button.GetComponent<LevelSelectionButton>().ClearFriends();
		}
		List<Friend> friendList = Singleton<FacebookHandler>.Instance.FriendList;
		int num = (int)DifficultyManager.GetLevelLengthForLevel(0);
		if (_totalLevelLengths.Count == 0)
		{
			_totalLevelLengths.Add((uint)num);
		}
		uint num2 = _totalLevelLengths[_totalLevelLengths.Count - 1];
		foreach (Friend item in friendList)
		{
			if (item.IsMe && !FB.IsLoggedIn)
			{
				continue;
			}
			int levelNumber = 0;
			while (true)
			{
				if (levelNumber == _totalLevelLengths.Count - 1)
				{
					num = (int)DifficultyManager.GetLevelLengthForLevel(levelNumber + 1);
					num2 += (uint)num;
					_totalLevelLengths.Add(num2);
				}
				if (item.Score <= _totalLevelLengths[0])
				{
					if (item.Avatar == null)
					{
						item.AvatarUpdated += delegate(Sprite a)
						{
							if (received == _friendScoresReceived)
							{
								AddFriendSprite(0, a);
							}
						};
					}
					else
					{
						AddFriendSprite(0, item.Avatar);
					}
					break;
				}
				if (item.Score > _totalLevelLengths[levelNumber] && item.Score <= _totalLevelLengths[levelNumber + 1])
				{
					if (item.Avatar == null)
					{
						item.AvatarUpdated += delegate(Sprite a)
						{
							if (received == _friendScoresReceived)
							{
								AddFriendSprite(levelNumber + 1, a);
							}
						};
					}
					else
					{
						AddFriendSprite(levelNumber + 1, item.Avatar);
					}
					break;
				}
				levelNumber++;
			}
		}
		UpdateFriendSpriteButtons();
	}

	public void AddFriendSprite(int level, Sprite sprite)
	{
		if (!_levelFriendPictures.ContainsKey(level))
		{
			_levelFriendPictures.Add(level, new List<Sprite>());
		}
		_levelFriendPictures[level].Add(sprite);
	}

	private void UpdateFriendSpriteButtons()
	{
		foreach (RectTransform button in _buttons)
		{
			LevelSelectionButton component = button.GetComponent<LevelSelectionButton>();
			foreach (KeyValuePair<int, List<Sprite>> levelFriendPicture in _levelFriendPictures)
			{
				if (component.LevelNumber != levelFriendPicture.Key)
				{
					continue;
				}
				for (int i = 0; i < levelFriendPicture.Value.Count; i++)
				{
					Sprite sprite = levelFriendPicture.Value[i];
					component.AddFriend(sprite);
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		FacebookHandler.OnScoresReceived -= FacebookHandlerOnOnScoresReceived;
	}

	private void Update()
	{
		if (_sequence != null && (Input.touchCount > 0 || Input.anyKeyDown))
		{
			_sequence.Complete(true);
			_sequence = null;
		}
	}

	public void OnDisable()
	{
		_init = true;
		while (_buttons.Count > 0)
		{
			_spawnPool.Despawn(_buttons.Last.Value);
			_buttons.RemoveLast();
		}
		while (_footsteps.Count > 0)
		{
			_spawnPool.Despawn(_footsteps.Last.Value);
			_footsteps.RemoveLast();
		}
		while (_backgroundChunks.Count > 0)
		{
			_spawnPool.Despawn(_backgroundChunks.Last.Value);
			_backgroundChunks.RemoveLast();
		}
		while (_streetChunks.Count > 0)
		{
			_spawnPool.Despawn(_streetChunks.Last.Value);
			_streetChunks.RemoveLast();
		}
	}

	public float HalfBackgroundChunkHeight => (float)backgroundChunkHeight * 0.5f;

	private void OnEnable()
	{
		if (AppStartManager.LoadingProgress < 1f)
		{
			AppStartManager.LoadingProgress = 0.6f;
			Debug.Log("AppStartManager.Load, progress: " + AppStartManager.LoadingProgress);
			if (CloudVariables.LevelReached < 0)
			{
				MapManager.StartupParameters = new ProcedualLevelParametersOverride();
				MapManager.StartupParameters.LevelNumber = 0;
				this.DelayExec(0.5f, delegate
				{
					MapManager.LoadGameLevel();
				});
				return;
			}
		}
		if (_totalLevelLengths.Count == 0)
		{
			_totalLevelLengths.Add((uint)DifficultyManager.GetLevelLengthForLevel(0));
		}
		uint num = _totalLevelLengths[_totalLevelLengths.Count - 1];
		while (CloudVariables.Highscore >= num || CloudVariables.LevelReached > _totalLevelLengths.Count)
		{
			int levelLengthForLevel = DifficultyManager.GetLevelLengthForLevel(_totalLevelLengths.Count);
			num += (uint)levelLengthForLevel;
			_totalLevelLengths.Add(num);
		}
		int levelLengthForLevel2 = DifficultyManager.GetLevelLengthForLevel(_totalLevelLengths.Count);
		num += (uint)levelLengthForLevel2;
		_totalLevelLengths.Add(num);
		RectTransform component = GetComponent<RectTransform>();
		int x = -300;
		int num2 = -50 + backgroundChunkHeight * Mathf.Max(CloudVariables.LevelReached, 1);
		LevelSelectionButton levelSelectionButton = null;
		for (int i = CloudVariables.LevelReached - 1; i <= CloudVariables.LevelReached + 1; i++)
		{
			if (i < 0)
			{
				continue;
			}
			x = ((i % 2 != 0) ? 300 : (-300));
			LevelSelectionButton component2 = ((Component)_spawnPool.Spawn(((Component)_buttonPrefab).transform)).GetComponent<LevelSelectionButton>();
			((Transform)component2.RectTransfrom).SetParent(_buttonContainer);
			component2.RectTransfrom.anchoredPosition = new Vector2(x, num2);
			((Transform)component2.RectTransfrom).localScale = Vector3.one;
			((Transform)component2.RectTransfrom).localPosition = ((Transform)component2.RectTransfrom).localPosition.SetZ(0f);
			component2.LevelNumber = i;
			component2.SetPosition((x > 0) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
			component2.ClearFriends();
			_buttons.AddFirst(component2.RectTransfrom);
			component2.Enable();
			component2.Footsteps = CreateFootsteps(component2);
			_footsteps.AddFirst(component2.Footsteps);
			((Component)component2.Footsteps).gameObject.SetActive(component2.IsEnabled);
			if (i == CloudVariables.LevelReached + 1 && WonLastLevel)
			{
				component2.Disable();
				_lastUnlockedLevelButton = component2;
				Image[] componentsInChildren = ((Component)component2.Footsteps).GetComponentsInChildren<Image>();
				foreach (Image image in componentsInChildren)
				{
					_footstepsAlpha = ((Graphic)image).color.a;
					((Graphic)image).color = Colors.WithAlpha(((Graphic)image).color, 0);
				}
			}
			else
			{
				levelSelectionButton = component2;
			}
			num2 += backgroundChunkHeight;
		}
		if (levelSelectionButton != null)
		{
			if (!WonLastLevel)
			{
				uint num3 = (uint)((levelSelectionButton.LevelNumber == 0) ? 0 : ((int)_totalLevelLengths[levelSelectionButton.LevelNumber - 1]));
				int progress = (int)(CloudVariables.Highscore - num3);
				float levelLengthForLevel3 = DifficultyManager.GetLevelLengthForLevel(levelSelectionButton.LevelNumber);
				levelSelectionButton.SetProgress((float)progress / levelLengthForLevel3);
			}
			levelSelectionButton.SetHighlight(true);
		}
		for (int j = CloudVariables.LevelReached + 2; j <= CloudVariables.LevelReached + 4; j++)
		{
			x = ((j % 2 != 0) ? 300 : (-300));
			LevelSelectionButton component3 = ((Component)_spawnPool.Spawn(((Component)_buttonPrefab).transform)).GetComponent<LevelSelectionButton>();
			((Transform)component3.RectTransfrom).SetParent(_buttonContainer);
			component3.RectTransfrom.anchoredPosition = new Vector2(x, num2);
			((Transform)component3.RectTransfrom).localScale = Vector3.one;
			((Transform)component3.RectTransfrom).localPosition = ((Transform)component3.RectTransfrom).localPosition.SetZ(0f);
			num2 += backgroundChunkHeight;
			component3.LevelNumber = j;
			component3.SetStars(0);
			component3.SetPosition((x > 0) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
			component3.ClearFriends();
			_buttons.AddFirst(component3.RectTransfrom);
			component3.Disable();
			component3.Footsteps = CreateFootsteps(component3);
			_footsteps.AddFirst(component3.Footsteps);
			((Component)component3.Footsteps).gameObject.SetActive(component3.IsEnabled);
		}
		component.sizeDelta = new Vector2(0f, num2 + 22 * backgroundChunkHeight);
		this.DelayExec(0f, delegate
		{
			UnityUtils.ForceScrollTo(_scrollView, LevelSelectionButton.HighlightedButton.RectTransfrom, 300f, 0f);
		});
		if (WonLastLevel)
		{
			this.DelayExec(0f, delegate
			{
				this.DelayUntil(() => CustomTouchInputModule.Instance != null, delegate
				{
					CustomTouchInputModule.Instance.enabled = false;
					this.DelayExec(0f, delegate
					{
						Singleton<MainMenuController>.Instance.GoToTab(3, true);
						Singleton<LoadingManager>.Instance.Hide();
						CustomTouchInputModule.Instance.enabled = false;
						_sequence = DOTween.Sequence();
						_sequence.AppendInterval(0.5f);
						Image[] componentsInChildren2 = ((Component)_lastUnlockedLevelButton.Footsteps).GetComponentsInChildren<Image>();
						foreach (Image image2 in componentsInChildren2)
						{
							_sequence.Append(image2.DOFade(_footstepsAlpha, _footstepsAppearenceDelay));
						}
						_sequence.AppendCallback(delegate
						{
							_lastUnlockedLevelButton.Enable();
						});
						_sequence.AppendCallback(delegate
						{
							_lastUnlockedLevelButton.SetProgress(0f);
						});
						_sequence.AppendCallback(delegate
						{
							_lastUnlockedLevelButton.SetHighlight(true, true);
						});
						_sequence.AppendCallback(delegate
						{
							UnityUtils.ForceScrollTo(_scrollView, _lastUnlockedLevelButton.RectTransfrom, 700f, 0.5f);
						});
						_sequence.OnComplete(delegate
						{
							_sequence = null;
							bool mapBoxOpening = false;
							if (RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu != null && !RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu.IsEmptyBox)
							{
								mapBoxOpening = true;
								this.DelayExec(0.8f, delegate
								{
									RewardBoxesInventory.Instance.OpenBox(RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu, true, -1, delegate
									{
										RewardBoxesInventory.Instance.AutoOpenRewardBoxInMenu = null;
										CloudVariables.AccountValue++;
										RewardBoxesInventory.Instance.Save();
										WonLastLevel = false;
										Singleton<TutorialManager>.Instance.CheckTutorialProgress();
									});
								});
							}
							Sequence sequence = DOTween.Sequence();
							sequence.AppendInterval(_backToMenuNewLevelDelay);
							sequence.AppendCallback(delegate
							{
								Singleton<MainMenuController>.Instance.GoToTab(2, false);
							});
							sequence.AppendInterval(0.3f);
							sequence.AppendCallback(delegate
							{
								CustomTouchInputModule.Instance.enabled = true;
							});
							sequence.OnComplete(delegate
							{
								if (!mapBoxOpening)
								{
									WonLastLevel = false;
									Singleton<TutorialManager>.Instance.CheckTutorialProgress();
								}
							});
						});
					});
				});
			});
		}
		else if (AppStartManager.LoadingProgress < 1f)
		{
			Debug.Log("LoadingProgress = 1");
			AppStartManager.LoadingProgress = 1f;
		}
		else
		{
			Singleton<LoadingManager>.Instance.Hide();
		}
		LinkedListNode<RectTransform> linkedListNode = _buttons.First;
		while (linkedListNode != null)
		{
			LevelSelectionButton component4 = linkedListNode.Value.GetComponent<LevelSelectionButton>();
			LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = CreateBackgroundChunk(component4);
			_backgroundChunks.AddLast(levelSelectionBackgroundChunk.RectTransform);
			LevelSelectionStreetChunk levelSelectionStreetChunk = CreateStreetChunk(component4);
			_streetChunks.AddLast(levelSelectionStreetChunk.RectTransform);
			linkedListNode = linkedListNode.Next;
		}
		if (!_init)
		{
			UnityUtils.ForceScrollTo(_scrollView, LevelSelectionButton.HighlightedButton.RectTransfrom, 700f, 0f);
		}
		_init = false;
	}

	private RectTransform CreateFootsteps(LevelSelectionButton button)
	{
		RectTransform rectTransform = (RectTransform)(object)_spawnPool.Spawn(_footstepsPrefab);
		((Transform)rectTransform).SetParent(_footstepsContainer);
		rectTransform.anchoredPosition = new Vector2(0f, button.RectTransfrom.anchoredPosition.y - HalfBackgroundChunkHeight);
		((Transform)rectTransform).rotation = Quaternion.Euler(0f, 0f, (button.HorizontalOrientation == HorizontalOrientation.Right) ? _footstepsRotation : (180 - _footstepsRotation));
		((Transform)rectTransform).localScale = Vector3.one;
		((Transform)rectTransform).localPosition = ((Transform)rectTransform).localPosition.SetZ(0f);
		return rectTransform;
	}

	private LevelSelectionBackgroundChunk CreateBackgroundChunk(LevelSelectionButton button)
	{
		RectTransform rectTransform = ((Component)_spawnPool.Spawn(((Component)_backgroundChunkPrefab).transform)).GetComponent<RectTransform>();
		((Transform)rectTransform).SetParent(_backgroundContainer);
		rectTransform.anchoredPosition = Vector2.zero;
		((Transform)rectTransform).localPosition = new Vector3(((Transform)rectTransform).localPosition.x, ((Transform)button.RectTransfrom).localPosition.y - HalfBackgroundChunkHeight, -3f);
		((Transform)rectTransform).localScale = Vector3.one;
		LevelSelectionBackgroundChunk component = ((Component)rectTransform).GetComponent<LevelSelectionBackgroundChunk>();
		component.HorizontalOrientation = button.HorizontalOrientation;
		component.LevelNumber = button.LevelNumber;
		component.UpdateDisplay();
		return component;
	}

	private LevelSelectionStreetChunk CreateStreetChunk(LevelSelectionButton button)
	{
		RectTransform rectTransform = ((Component)_spawnPool.Spawn(((Component)_streetChunkPrefab).transform)).GetComponent<RectTransform>();
		((Transform)rectTransform).SetParent(_streetContainer);
		rectTransform.anchoredPosition = Vector2.zero;
		((Transform)rectTransform).localPosition = new Vector3(((Transform)rectTransform).localPosition.x, ((Transform)button.RectTransfrom).localPosition.y - HalfBackgroundChunkHeight, -3f);
		((Transform)rectTransform).localScale = Vector3.one;
		LevelSelectionStreetChunk component = ((Component)rectTransform).GetComponent<LevelSelectionStreetChunk>();
		component.HorizontalOrientation = button.HorizontalOrientation;
		component.LevelNumber = button.LevelNumber;
		component.UpdateDisplay();
		return component;
	}

	private static void OnSelectedLevelChanged()
	{
		if (LevelSelectionMenu.SelectedLevelChanged != null)
		{
			LevelSelectionMenu.SelectedLevelChanged();
		}
	}
}
