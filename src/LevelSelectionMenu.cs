/*
 * Builds and keeps up a vertically scrolling level map, with one row per level holding a button,
 * footsteps, a background chunk and a street chunk, all taken from a shared spawn pool. OnEnable
 * computes cumulative level lengths from the stored highscore and lays out rows around the reached
 * level. As the view scrolls, OnScroll despawns rows that have left the view and spawns
 * neighbouring ones, and the four linked lists stay index-aligned from top to bottom. Friend
 * scores from Facebook are mapped to levels through the same cumulative lengths and shown as
 * avatars on the buttons. After a won level, a DOTween sequence animates the newly unlocked button
 * and then returns to the run tab.
 */
using System;
using System.Collections.Generic;
using CloudOnce;
using DG.Tweening;
using Facebook.Unity;
using PathologicalGames;
using THUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityQuery;
using _WildCity.Rewards;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.Procedual.GraphicsSections;
using Object = UnityEngine.Object;

/// <summary>
/// Singleton that owns the map content under a parent ScrollRect.
/// </summary>
public class LevelSelectionMenu : Singleton<LevelSelectionMenu>
{
	/// <summary>
	/// Per-biome art: street pieces keyed by the biome they lead into, plus decoration prefabs.
	/// </summary>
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

		/// <summary>
		/// Linear search that returns the first transition whose target matches, or null when none
		/// does or the array is empty.
		/// </summary>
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

	/// <summary>
	/// Static, so the selected level survives this menu being destroyed and recreated.
	/// </summary>
	private static int _levelNumber = 0;

	public EnvironmentSettingParts[] environmentSettingParts;

	/// <summary>
	/// Filled in Awake from environmentSettingParts; if two entries share a biomeType, the later
	/// one wins.
	/// </summary>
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

	/// <summary>
	/// True on the first enable and after OnDisable; it suppresses the immediate scroll at the end
	/// of OnEnable.
	/// </summary>
	private bool _init = true;

	/// <summary>
	/// Rows are ordered with the highest level in First and the lowest in Last, because higher
	/// levels sit at larger y and are added with AddFirst.
	/// </summary>
	private LinkedList<RectTransform> _buttons = new LinkedList<RectTransform>();

	private LinkedList<RectTransform> _footsteps = new LinkedList<RectTransform>();

	private LinkedList<RectTransform> _backgroundChunks = new LinkedList<RectTransform>();

	private LinkedList<RectTransform> _streetChunks = new LinkedList<RectTransform>();

	/// <summary>
	/// Friend avatars keyed by level number; OnScroll reads it when it spawns a button.
	/// </summary>
	private Dictionary<int, List<Sprite>> _levelFriendPictures = new Dictionary<int, List<Sprite>>();

	/// <summary>
	/// Counts score batches so avatar callbacks from an older batch can tell that they are stale.
	/// </summary>
	private int _friendScoresReceived;

	private ScrollRect _scrollView;

	private Sequence _sequence;

	private SpawnPool _spawnPool;

	private LevelSelectionButton _lastUnlockedLevelButton;

	private Vector2 _lastPos;

	/// <summary>
	/// Alpha of the unlocked level's footstep images before they are hidden, and the target of
	/// their fade-in.
	/// </summary>
	private float _footstepsAlpha;

	/// <summary>
	/// Set elsewhere; cleared once the unlock animation and any reward box have finished.
	/// </summary>
	public static bool WonLastLevel;

	public int backgroundChunkHeight = 300;

	/// <summary>
	/// Entry k is the summed length of levels 0..k, so level n covers scores in (entry n-1, entry
	/// n]. With lengths 100 and 150 this is [100, 250], and a score of 180 falls in level 1. It
	/// only grows, in OnEnable and when friend scores arrive.
	/// </summary>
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
			// The event is raised on every assignment, even when the value is unchanged.
			_levelNumber = value;
			OnSelectedLevelChanged();
		}
	}

	/// <summary>
	/// Flags are looked up for levelNumber - 1. City with Skyscrapers gives Skyscrapers and is
	/// checked first, so it wins if Park is also set. City with Park gives Park, and anything else
	/// falls back to City.
	/// </summary>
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
		_scrollView.onValueChanged.AddListener(OnScroll);
		// Prefab pools must exist before pre-placed objects are added under the prefab names in
		// the loops below.
		_spawnPool = PoolManager.Pools["ObjectsMenu"];
		_spawnPool.CreatePrefabPool(new PrefabPool(_buttonPrefab.transform));
		_spawnPool.CreatePrefabPool(new PrefabPool(_footstepsPrefab));
		_spawnPool.CreatePrefabPool(new PrefabPool(_backgroundChunkPrefab.transform));
		_spawnPool.CreatePrefabPool(new PrefabPool(_streetChunkPrefab.transform));
		// Buttons and footsteps already placed in the scene are handed to the pool, so they are
		// reused instead of being left outside it.
		for (int i = 0; i < _prespawnedButtons.Length; i++)
		{
			Transform t = _prespawnedButtons[i];
			_spawnPool.Add(t, _buttonPrefab.name);
		}
		for (int j = 0; j < _prespawnedFootsteps.Length; j++)
		{
			Transform t2 = _prespawnedFootsteps[j];
			_spawnPool.Add(t2, _footstepsPrefab.name);
		}
		// Chunk pools are filled up front with the serialized counts, six each by default.
		for (int k = 0; k < _backGroundChunkPoolSize; k++)
		{
			LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = Object.Instantiate(_backgroundChunkPrefab);
			_spawnPool.Add(levelSelectionBackgroundChunk.transform, _backgroundChunkPrefab.name);
		}
		for (int l = 0; l < _streetChunkPoolSize; l++)
		{
			LevelSelectionStreetChunk levelSelectionStreetChunk = Object.Instantiate(_streetChunkPrefab);
			_spawnPool.Add(levelSelectionStreetChunk.transform, _streetChunkPrefab.name);
		}
		for (int m = 0; m < environmentSettingParts.Length; m++)
		{
			EnvironmentSettingParts parts = this.environmentSettingParts[m];
			settingPartsMap[parts.biomeType] = parts;
		}
	}

	/// <summary>
	/// Keeps rows spawned only near the visible part of the content. Rows are removed once they are
	/// well outside the view and added once the edge row comes near it.
	/// </summary>
	private void OnScroll(Vector2 pos)
	{
		// ScrollRect can report an unchanged position; that case is skipped.
		if (!(_lastPos == pos))
		{
			_lastPos = pos;
			// The visible band is expressed in content coordinates: it starts at the negated
			// content offset and spans the viewport height.
			float visibleMinY = 0f - _scrollView.content.anchoredPosition.y;
			float visibleMaxY = 0f - _scrollView.content.anchoredPosition.y + ((RectTransform)_scrollView.content.parent).rect.height;
			int passes = 0;
			bool changed;
			// Each pass can remove or add at most one row at each end, so a fast scroll needs
			// several passes. The loop stops when a pass changes nothing or after 10 passes, and
			// the rest catches up on the next scroll event.
			do
			{
				passes++;
				changed = false;
				// The top row is dropped only when it is more than two chunk heights above the
				// view, while a new top row is added when it is within one. That gap stops rows
				// from flickering in and out at the edge.
				if (_buttons.First.Value.anchoredPosition.y - backgroundChunkHeight * 2f > visibleMaxY)
				{
					_buttons.First.Value.GetComponent<LevelSelectionButton>().Footsteps = null;
					_spawnPool.Despawn(_buttons.First.Value);
					_buttons.RemoveFirst();
					_spawnPool.Despawn(_backgroundChunks.First.Value);
					_backgroundChunks.RemoveFirst();
					_spawnPool.Despawn(_streetChunks.First.Value);
					_streetChunks.RemoveFirst();
					_spawnPool.Despawn(_footsteps.First.Value);
					_footsteps.RemoveFirst();
					changed = true;
				}
				// Bottom removal uses half a chunk below the view and bottom spawning half a chunk
				// above the bottom edge, which gives a full chunk of hysteresis. With a chunk
				// height of 300, the bottom row is removed when its y is below minY - 150 and a
				// new row is added below it when its y is above minY + 150.
				if (_buttons.Last.Value.anchoredPosition.y + HalfBackgroundChunkHeight < visibleMinY)
				{
					_buttons.Last.Value.GetComponent<LevelSelectionButton>().Footsteps = null;
					_spawnPool.Despawn(_buttons.Last.Value);
					_buttons.RemoveLast();
					_spawnPool.Despawn(_backgroundChunks.Last.Value);
					_backgroundChunks.RemoveLast();
					_spawnPool.Despawn(_streetChunks.Last.Value);
					_streetChunks.RemoveLast();
					_spawnPool.Despawn(_footsteps.Last.Value);
					_footsteps.RemoveLast();
					changed = true;
				}
				// A new top row goes one chunk height higher at the mirrored x, so rows zigzag
				// between the left and right sides.
				if (_buttons.First.Value.anchoredPosition.y - backgroundChunkHeight < visibleMaxY)
				{
					float x = 0f - _buttons.First.Value.anchoredPosition.x;
					float y = _buttons.First.Value.anchoredPosition.y + backgroundChunkHeight;
					LevelSelectionButton newButton = _spawnPool.Spawn(_buttonPrefab.transform).GetComponent<LevelSelectionButton>();
					newButton.RectTransfrom.SetParent(_buttonContainer);
					newButton.RectTransfrom.anchoredPosition = new Vector2(x, y);
					newButton.RectTransfrom.localScale = Vector3.one;
					newButton.RectTransfrom.localPosition = newButton.RectTransfrom.localPosition.SetZ(0f);
					// Adding to the top always means the next higher level.
					newButton.LevelNumber = _buttons.First.Value.GetComponent<LevelSelectionButton>().LevelNumber + 1;
					newButton.SetPosition((x > 0f) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
					newButton.ClearFriends();
					if (_levelFriendPictures.ContainsKey(newButton.LevelNumber))
					{
						for (int i = 0; i < _levelFriendPictures[newButton.LevelNumber].Count; i++)
						{
							Sprite sprite = _levelFriendPictures[newButton.LevelNumber][i];
							newButton.AddFriend(sprite);
						}
					}
					// Levels up to one past the reached level are playable; later ones are shown
					// locked.
					if (newButton.LevelNumber > CloudVariables.LevelReached + 1)
					{
						newButton.Disable();
					}
					else
					{
						newButton.Enable();
					}
					bool isSelectedLevel = _levelNumber == newButton.LevelNumber;
					if (isSelectedLevel)
					{
						// Progress is the highscore minus the cumulative length of earlier levels,
						// as a fraction of this level's length. With totals [100, 250], a
						// highscore of 180 and level 1 of length 150, this gives 80 / 150, about
						// 0.53.
						int progress = (int)(CloudVariables.Highscore - _totalLevelLengths[newButton.LevelNumber - 1]);
						float levelLengthForLevel = DifficultyManager.GetLevelLengthForLevel(newButton.LevelNumber);
						newButton.SetProgress(progress / levelLengthForLevel);
					}
					newButton.SetHighlight(isSelectedLevel);
					_buttons.AddFirst(newButton.RectTransfrom);
					newButton.Footsteps = CreateFootsteps(newButton);
					_footsteps.AddFirst(newButton.Footsteps);
					newButton.Footsteps.gameObject.SetActive(newButton.IsEnabled);
					LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = CreateBackgroundChunk(newButton);
					_backgroundChunks.AddFirst(levelSelectionBackgroundChunk.RectTransform);
					LevelSelectionStreetChunk levelSelectionStreetChunk = CreateStreetChunk(newButton);
					_streetChunks.AddFirst(levelSelectionStreetChunk.RectTransform);
					changed = true;
				}
				// In a do-while, continue still checks the loop condition, so the bottom spawn is
				// skipped without ending the loop.
				if (!(_buttons.Last.Value.anchoredPosition.y - HalfBackgroundChunkHeight > visibleMinY))
				{
					continue;
				}
				LevelSelectionButton lastButton = _buttons.Last.Value.GetComponent<LevelSelectionButton>();
				// Level 0 is the bottom of the map. Once it is the last row, nothing is spawned
				// below it and the whole scroll handler returns.
				if (lastButton.LevelNumber != 0)
				{
					float x = 0f - _buttons.Last.Value.anchoredPosition.x;
					float y = _buttons.Last.Value.anchoredPosition.y - backgroundChunkHeight;
					LevelSelectionButton newButton = _spawnPool.Spawn(_buttonPrefab.transform).GetComponent<LevelSelectionButton>();
					newButton.RectTransfrom.SetParent(_buttonContainer);
					newButton.RectTransfrom.anchoredPosition = new Vector2(x, y);
					newButton.RectTransfrom.localScale = Vector3.one;
					newButton.RectTransfrom.localPosition = newButton.RectTransfrom.localPosition.SetZ(0f);
					newButton.LevelNumber = lastButton.LevelNumber - 1;
					newButton.SetPosition((x > 0f) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
					newButton.ClearFriends();
					if (_levelFriendPictures.ContainsKey(newButton.LevelNumber))
					{
						for (int j = 0; j < _levelFriendPictures[newButton.LevelNumber].Count; j++)
						{
							Sprite sprite = _levelFriendPictures[newButton.LevelNumber][j];
							newButton.AddFriend(sprite);
						}
					}
					if (newButton.LevelNumber > CloudVariables.LevelReached + 1)
					{
						newButton.Disable();
					}
					else
					{
						newButton.Enable();
					}
					bool isSelectedLevel = _levelNumber == newButton.LevelNumber;
					if (isSelectedLevel)
					{
						// Level 0 starts at score 0 because it has no earlier cumulative entry.
						int progress = (int)(CloudVariables.Highscore - ((newButton.LevelNumber == 0) ? 0u : _totalLevelLengths[newButton.LevelNumber - 1]));
						float levelLengthForLevel = DifficultyManager.GetLevelLengthForLevel(newButton.LevelNumber);
						newButton.SetProgress(progress / levelLengthForLevel);
					}
					newButton.SetHighlight(isSelectedLevel);
					_buttons.AddLast(newButton.RectTransfrom);
					newButton.Footsteps = CreateFootsteps(newButton);
					_footsteps.AddLast(newButton.Footsteps);
					newButton.Footsteps.gameObject.SetActive(newButton.IsEnabled);
					LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = CreateBackgroundChunk(newButton);
					_backgroundChunks.AddLast(levelSelectionBackgroundChunk.RectTransform);
					LevelSelectionStreetChunk levelSelectionStreetChunk = CreateStreetChunk(newButton);
					_streetChunks.AddLast(levelSelectionStreetChunk.RectTransform);
					changed = true;
				}
				else
				{
					return;
				}
			}
			while (changed && passes < 10);
		}
	}

	/// <summary>
	/// Rebuilds the friend-to-level map from scratch each time scores arrive, and clears avatars
	/// already shown on live buttons first so they are not doubled.
	/// </summary>
	private void FacebookHandlerOnOnScoresReceived()
	{
		// Captured by the avatar callbacks below; a callback adds its sprite only if no newer
		// batch has arrived since.
		int received = ++_friendScoresReceived;
		_levelFriendPictures.Clear();
		foreach (RectTransform button in _buttons)
		{
			button.GetComponent<LevelSelectionButton>().ClearFriends();
		}
		List<Friend> friendList = Singleton<FacebookHandler>.Instance.FriendList;
		int levelLength = DifficultyManager.GetLevelLengthForLevel(0);
		// Ensures entry 0 exists so the search below has a base.
		if (_totalLevelLengths.Count == 0)
		{
			_totalLevelLengths.Add((uint)levelLength);
		}
		uint totalLength = _totalLevelLengths[_totalLevelLengths.Count - 1];
		foreach (Friend friend in friendList)
		{
			// The player's own entry is skipped while not logged in to Facebook.
			if (friend.IsMe && !FB.IsLoggedIn)
			{
				continue;
			}
			// Walks upward through the cumulative totals until the score fits a level. The table
			// is extended lazily by one level whenever the walk reaches its last entry, so there
			// is always an entry at levelNumber + 1.
			int levelNumber = 0;
			while (true)
			{
				if (levelNumber == _totalLevelLengths.Count - 1)
				{
					levelLength = DifficultyManager.GetLevelLengthForLevel(levelNumber + 1);
					totalLength += (uint)levelLength;
					_totalLevelLengths.Add(totalLength);
				}
				// Scores up to the first total belong to level 0.
				if (friend.Score <= _totalLevelLengths[0])
				{
					if (friend.Avatar == null)
					{
						// When the avatar is not loaded yet, the sprite is added once it arrives.
						// It only enters the dictionary, so a live button shows it after its next
						// respawn.
						friend.AvatarUpdated += delegate(Sprite avatar)
						{
							if (received == _friendScoresReceived)
							{
								AddFriendSprite(0, avatar);
							}
						};
					}
					else
					{
						AddFriendSprite(0, friend.Avatar);
					}
					break;
				}
				// A score in (totals[n], totals[n+1]] belongs to level n + 1. With totals [100,
				// 250, 450], a score of 300 fails the check at n = 0 and matches at n = 1, which
				// gives level 2.
				if (friend.Score > _totalLevelLengths[levelNumber] && friend.Score <= _totalLevelLengths[levelNumber + 1])
				{
					if (friend.Avatar == null)
					{
						friend.AvatarUpdated += delegate(Sprite avatar)
						{
							if (received == _friendScoresReceived)
							{
								AddFriendSprite(levelNumber + 1, avatar);
							}
						};
					}
					else
					{
						AddFriendSprite(levelNumber + 1, friend.Avatar);
					}
					break;
				}
				levelNumber++;
			}
		}
		// Pushes avatars for immediately known scores onto the buttons currently spawned.
		UpdateFriendSpriteButtons();
	}

	/// <summary>
	/// Creates the list for a level on first use; the same sprite can be added more than once.
	/// </summary>
	public void AddFriendSprite(int level, Sprite sprite)
	{
		if (!_levelFriendPictures.ContainsKey(level))
		{
			_levelFriendPictures.Add(level, new List<Sprite>());
		}
		_levelFriendPictures[level].Add(sprite);
	}

	/// <summary>
	/// Adds matching sprites without clearing first, so callers clear the buttons beforehand.
	/// </summary>
	private void UpdateFriendSpriteButtons()
	{
		foreach (RectTransform button in _buttons)
		{
			LevelSelectionButton levelButton = button.GetComponent<LevelSelectionButton>();
			foreach (KeyValuePair<int, List<Sprite>> levelFriendPicture in _levelFriendPictures)
			{
				if (levelButton.LevelNumber != levelFriendPicture.Key)
				{
					continue;
				}
				for (int i = 0; i < levelFriendPicture.Value.Count; i++)
				{
					Sprite sprite = levelFriendPicture.Value[i];
					levelButton.AddFriend(sprite);
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// FacebookHandler.OnScoresReceived is static; unsubscribing stops it from calling into a
		// destroyed menu.
		FacebookHandler.OnScoresReceived -= FacebookHandlerOnOnScoresReceived;
	}

	private void Update()
	{
		// Any touch or key press skips the unlock animation. Completing with callbacks still
		// enables and highlights the button and runs the completion chain.
		if (_sequence != null && (Input.touchCount > 0 || Input.anyKeyDown))
		{
			_sequence.Complete(true);
			_sequence = null;
		}
	}

	/// <summary>
	/// Despawns every row, so OnEnable can rebuild the map from current progress.
	/// </summary>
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

	/// <summary>
	/// Used to place footsteps and chunks half a row below their button. With the default of 300,
	/// this is 150.
	/// </summary>
	public float HalfBackgroundChunkHeight => backgroundChunkHeight * 0.5f;

	private void OnEnable()
	{
		// While the app is still starting, a player with no level reached goes straight into level
		// 0 after half a second and the map is not built.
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
		// Extends the cumulative table until it covers the highscore and the reached level, then
		// adds one more level. With lengths of 100, a highscore of 250 and LevelReached 2, it
		// grows [100] → [100, 200, 300] and then to [100, 200, 300, 400].
		if (_totalLevelLengths.Count == 0)
		{
			_totalLevelLengths.Add((uint)DifficultyManager.GetLevelLengthForLevel(0));
		}
		uint totalLength = _totalLevelLengths[_totalLevelLengths.Count - 1];
		while (CloudVariables.Highscore >= totalLength || CloudVariables.LevelReached > _totalLevelLengths.Count)
		{
			int levelLengthForLevel = DifficultyManager.GetLevelLengthForLevel(_totalLevelLengths.Count);
			totalLength += (uint)levelLengthForLevel;
			_totalLevelLengths.Add(totalLength);
		}
		int nextLevelLength = DifficultyManager.GetLevelLengthForLevel(_totalLevelLengths.Count);
		totalLength += (uint)nextLevelLength;
		_totalLevelLengths.Add(totalLength);
		RectTransform rectTransform = GetComponent<RectTransform>();
		int x = -300;
		// Level n is placed at y = -50 + chunkHeight × (n + 1). Taking the max with 1 keeps this
		// true when LevelReached is 0, because level -1 is skipped. With a height of 300, level 0
		// sits at 250 and level 3 at 1150.
		int y = -50 + backgroundChunkHeight * Mathf.Max(CloudVariables.LevelReached, 1);
		LevelSelectionButton highlightButton = null;
		for (int i = CloudVariables.LevelReached - 1; i <= CloudVariables.LevelReached + 1; i++)
		{
			if (i < 0)
			{
				continue;
			}
			// Odd levels go on the right and even levels on the left.
			x = ((i % 2 != 0) ? 300 : (-300));
			LevelSelectionButton button = _spawnPool.Spawn(_buttonPrefab.transform).GetComponent<LevelSelectionButton>();
			button.RectTransfrom.SetParent(_buttonContainer);
			button.RectTransfrom.anchoredPosition = new Vector2(x, y);
			button.RectTransfrom.localScale = Vector3.one;
			button.RectTransfrom.localPosition = button.RectTransfrom.localPosition.SetZ(0f);
			button.LevelNumber = i;
			button.SetPosition((x > 0) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
			button.ClearFriends();
			_buttons.AddFirst(button.RectTransfrom);
			button.Enable();
			button.Footsteps = CreateFootsteps(button);
			_footsteps.AddFirst(button.Footsteps);
			button.Footsteps.gameObject.SetActive(button.IsEnabled);
			// After a win, the newly unlocked level starts locked with invisible footsteps, so the
			// animation below can reveal it.
			if (i == CloudVariables.LevelReached + 1 && WonLastLevel)
			{
				button.Disable();
				_lastUnlockedLevelButton = button;
				Image[] footstepImages = button.Footsteps.GetComponentsInChildren<Image>();
				foreach (Image image in footstepImages)
				{
					// Only the last image's alpha is kept and used as the fade target for all of
					// them.
					_footstepsAlpha = image.color.a;
					image.color = Colors.WithAlpha(image.color, 0);
				}
			}
			else
			{
				// Ends up as the topmost button that is not being animated: LevelReached + 1
				// normally, or LevelReached after a win.
				highlightButton = button;
			}
			y += backgroundChunkHeight;
		}
		if (highlightButton != null)
		{
			if (!WonLastLevel)
			{
				// Progress is not shown after a win; that button gets progress 0 when its
				// animation runs.
				uint levelStart = (highlightButton.LevelNumber == 0) ? 0u : _totalLevelLengths[highlightButton.LevelNumber - 1];
				int progress = (int)(CloudVariables.Highscore - levelStart);
				float highlightLevelLength = DifficultyManager.GetLevelLengthForLevel(highlightButton.LevelNumber);
				highlightButton.SetProgress(progress / highlightLevelLength);
			}
			highlightButton.SetHighlight(true);
		}
		// Three locked rows above the playable ones, shown with zero stars and hidden footsteps.
		for (int j = CloudVariables.LevelReached + 2; j <= CloudVariables.LevelReached + 4; j++)
		{
			x = ((j % 2 != 0) ? 300 : (-300));
			LevelSelectionButton button = _spawnPool.Spawn(_buttonPrefab.transform).GetComponent<LevelSelectionButton>();
			button.RectTransfrom.SetParent(_buttonContainer);
			button.RectTransfrom.anchoredPosition = new Vector2(x, y);
			button.RectTransfrom.localScale = Vector3.one;
			button.RectTransfrom.localPosition = button.RectTransfrom.localPosition.SetZ(0f);
			y += backgroundChunkHeight;
			button.LevelNumber = j;
			button.SetStars(0);
			button.SetPosition((x > 0) ? HorizontalOrientation.Right : HorizontalOrientation.Left);
			button.ClearFriends();
			_buttons.AddFirst(button.RectTransfrom);
			button.Disable();
			button.Footsteps = CreateFootsteps(button);
			_footsteps.AddFirst(button.Footsteps);
			button.Footsteps.gameObject.SetActive(button.IsEnabled);
		}
		// The content is sized 22 rows taller than the spawned rows, so the map can scroll upward
		// while OnScroll fills in rows.
		rectTransform.sizeDelta = new Vector2(0f, y + 22 * backgroundChunkHeight);
		// The scroll to the highlighted button is deferred through DelayExec with zero delay.
		this.DelayExec(0f, delegate
		{
			UnityUtils.ForceScrollTo(_scrollView, LevelSelectionButton.HighlightedButton.RectTransfrom, 300f, 0f);
		});
		if (WonLastLevel)
		{
			this.DelayExec(0f, delegate
			{
				// Waits for the input module to exist, then disables it so the player cannot
				// interact during the animation.
				this.DelayUntil(() => CustomTouchInputModule.Instance != null, delegate
				{
					CustomTouchInputModule.Instance.enabled = false;
					this.DelayExec(0f, delegate
					{
						Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_MAP, true);
						Singleton<LoadingManager>.Instance.Hide();
						CustomTouchInputModule.Instance.enabled = false;
						// Stored in _sequence so Update can skip it. The order is a 0.5 s pause,
						// one fade per footstep image in turn, enable, reset progress, animated
						// highlight, then a scroll to the button.
						_sequence = DOTween.Sequence();
						_sequence.AppendInterval(0.5f);
						Image[] footstepImages = _lastUnlockedLevelButton.Footsteps.GetComponentsInChildren<Image>();
						foreach (Image image in footstepImages)
						{
							_sequence.Append(image.DOFade(_footstepsAlpha, _footstepsAppearenceDelay));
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
						// If a non-empty reward box is waiting, it opens 0.8 s later. Its callback
						// then clears WonLastLevel and checks tutorial progress, so the final
						// callback below skips doing that a second time.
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
							// Returns to the run tab after _backToMenuNewLevelDelay and re-enables
							// input 0.3 s later.
							Sequence sequence = DOTween.Sequence();
							sequence.AppendInterval(_backToMenuNewLevelDelay);
							sequence.AppendCallback(delegate
							{
								Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_RUN, false);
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
			// Marks startup loading as complete when the map opens during startup without a win.
			Debug.Log("LoadingProgress = 1");
			AppStartManager.LoadingProgress = 1f;
		}
		else
		{
			Singleton<LoadingManager>.Instance.Hide();
		}
		// Chunks are created from top to bottom with AddLast, so the chunk lists match the order
		// of _buttons.
		LinkedListNode<RectTransform> linkedListNode = _buttons.First;
		while (linkedListNode != null)
		{
			LevelSelectionButton button = linkedListNode.Value.GetComponent<LevelSelectionButton>();
			LevelSelectionBackgroundChunk levelSelectionBackgroundChunk = CreateBackgroundChunk(button);
			_backgroundChunks.AddLast(levelSelectionBackgroundChunk.RectTransform);
			LevelSelectionStreetChunk levelSelectionStreetChunk = CreateStreetChunk(button);
			_streetChunks.AddLast(levelSelectionStreetChunk.RectTransform);
			linkedListNode = linkedListNode.Next;
		}
		// Skipped whenever _init is still set, as on the first enable and after OnDisable.
		if (!_init)
		{
			UnityUtils.ForceScrollTo(_scrollView, LevelSelectionButton.HighlightedButton.RectTransfrom, 700f, 0f);
		}
		_init = false;
	}

	/// <summary>
	/// Footsteps sit at x 0, half a row below the button. They are rotated by _footstepsRotation
	/// toward a right-hand button and by 180 minus that toward a left-hand one, which gives 35° or
	/// 145° with the default.
	/// </summary>
	private RectTransform CreateFootsteps(LevelSelectionButton button)
	{
		RectTransform rectTransform = (RectTransform)_spawnPool.Spawn(_footstepsPrefab);
		rectTransform.SetParent(_footstepsContainer);
		rectTransform.anchoredPosition = new Vector2(0f, button.RectTransfrom.anchoredPosition.y - HalfBackgroundChunkHeight);
		rectTransform.rotation = Quaternion.Euler(0f, 0f, (button.HorizontalOrientation == HorizontalOrientation.Right) ? _footstepsRotation : (180 - _footstepsRotation));
		rectTransform.localScale = Vector3.one;
		rectTransform.localPosition = rectTransform.localPosition.SetZ(0f);
		return rectTransform;
	}

	private LevelSelectionBackgroundChunk CreateBackgroundChunk(LevelSelectionButton button)
	{
		RectTransform rectTransform = _spawnPool.Spawn(_backgroundChunkPrefab.transform).GetComponent<RectTransform>();
		rectTransform.SetParent(_backgroundContainer);
		rectTransform.anchoredPosition = Vector2.zero;
		// The y comes from the button's local position less half a row, and z is set to -3.
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, button.RectTransfrom.localPosition.y - HalfBackgroundChunkHeight, -3f);
		rectTransform.localScale = Vector3.one;
		LevelSelectionBackgroundChunk chunk = rectTransform.GetComponent<LevelSelectionBackgroundChunk>();
		chunk.HorizontalOrientation = button.HorizontalOrientation;
		chunk.LevelNumber = button.LevelNumber;
		chunk.UpdateDisplay();
		return chunk;
	}

	/// <summary>
	/// Same placement as CreateBackgroundChunk, but the result is parented to the street container.
	/// </summary>
	private LevelSelectionStreetChunk CreateStreetChunk(LevelSelectionButton button)
	{
		RectTransform rectTransform = _spawnPool.Spawn(_streetChunkPrefab.transform).GetComponent<RectTransform>();
		rectTransform.SetParent(_streetContainer);
		rectTransform.anchoredPosition = Vector2.zero;
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, button.RectTransfrom.localPosition.y - HalfBackgroundChunkHeight, -3f);
		rectTransform.localScale = Vector3.one;
		LevelSelectionStreetChunk chunk = rectTransform.GetComponent<LevelSelectionStreetChunk>();
		chunk.HorizontalOrientation = button.HorizontalOrientation;
		chunk.LevelNumber = button.LevelNumber;
		chunk.UpdateDisplay();
		return chunk;
	}

	/// <summary>
	/// The null check avoids invoking the event when nothing is subscribed.
	/// </summary>
	private static void OnSelectedLevelChanged()
	{
		if (LevelSelectionMenu.SelectedLevelChanged != null)
		{
			LevelSelectionMenu.SelectedLevelChanged();
		}
	}
}
