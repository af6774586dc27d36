/*
 * A per-scene singleton that runs the game level. Static methods load the game or menu scene.
 * Start runs the level generator coroutine, then spawns coins, power-ups and optional friend
 * markers, feeds camera edge changes into the gameplay layout and closes the loading screen. All
 * of that reads SectionMap and GameplayLayout, so SetGameplayLayout must have supplied them before
 * generation ends. Tile queries go through GameplayLayout, and collision calls go to the map
 * element at a point. The Destroyed event lets map elements remove hooks from shared objects when
 * the scene ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _WildCity.PowerUp;
using _WildCity.Procedual;
using THUtils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _WildCity.Map
{
	public class MapManager : Singleton<MapManager>
	{
		public const string GameSceneName = "Game";
		public const string MenuSceneName = "Menu";

		/// <summary>
		/// This is static so the choice made before a scene load reaches the new scene's instance,
		/// which reads it in CloseLoadingScreen.
		/// </summary>
		static bool _loadingScreenShown;

		[SerializeField]
		private ProcedualLevelParameters _parameters = new ProcedualLevelParameters();

		private CameraNotifier _cameraNotifier;
		private int _levelLength;

		/// <summary>
		/// Set before loading the game scene. Awake applies it to the serialized parameters before
		/// Start begins generation.
		/// </summary>
		public static ProcedualLevelParametersOverride StartupParameters { get; set; }

		public static int LastPlayedLevel { get; set; } = -1;

		public static event Action BackToMenu;

		public event Action Destroyed;

		public ProcedualLevelParameters Parameters
		{
			get { return _parameters; }
		}

		public SectionMap SectionMap { get; private set; }

		public CurveMap CurveMap { get; private set; }

		public GameplayLayout GameplayLayout { get; private set; }

		public bool LevelGenerationDone { get; private set; }

		public bool LoadingScreenClosed { get; private set; }

		public int LevelLength
		{
			// The value is zero until generation finishes, so earlier reads fall back to the
			// difficulty's level length.
			get { return _levelLength > 0 ? _levelLength : DifficultyManager.LevelLength; }
		}

		#region Scenes

		public static void LoadGameLevel(bool showLoadingScreen = false)
		{
			_loadingScreenShown = showLoadingScreen;
			// Resets the time scale so the next scene does not inherit a slowed or stopped one.
			Time.timeScale = 1f;
			SceneManager.LoadSceneAsync(GameSceneName);
		}

		public static void LoadMenuLevel()
		{
			Time.timeScale = 1f;
			if (BackToMenu != null)
			{
				// BackToMenu fires before the load begins, while the current scene's objects still
				// exist.
				BackToMenu();
			}

			SceneManager.LoadSceneAsync(MenuSceneName);
		}

		#endregion

		#region Lifecycle

		protected override void Awake()
		{
			base.Awake();

			if (StartupParameters != null)
			{
				StartupParameters.Apply(_parameters);
			}

			// the difficulty caches belong to the level played before
			DifficultyManager.ClearCachedValues();
		}

		private IEnumerator Start()
		{
			// Waits for the whole generator coroutine, because every step below needs the
			// generated maps.
			yield return StartCoroutine(LevelGenerator.CreateLevel(_parameters));

			_levelLength = GetGeneratedLevelLength();

			CoinSpawner.Instance.SpawnCoins(GameplayLayout, SectionMap, LevelLength);
			PowerupManager.Instance.SpawnPowerups();
			if (FriendScoreSpawner.Instance != null)
			{
				FriendScoreSpawner.Instance.SpawnFriends(_parameters.LevelNumber, GameplayLayout, SectionMap);
			}

			ConnectCameraEdges();
			LevelGenerationDone = true;
			CloseLoadingScreen();

			// Only level number 0 plays the intro cutscene.
			if (_parameters.LevelNumber == 0)
			{
				CutsceneManager.Instance.PlayIntro();
			}
		}

		protected override void OnDestroy()
		{
			if (_cameraNotifier != null)
			{
				// These subscriptions exist only if ConnectCameraEdges ran, so the null check
				// covers destruction before generation finished.
				_cameraNotifier.CameraTopPositionChanged -= OnCameraTopPositionChanged;
				_cameraNotifier.CameraBottomPositionChanged -= OnCameraBottomPositionChanged;
			}

			if (Destroyed != null)
			{
				// Destroyed fires before base.OnDestroy so listeners can still reach this
				// instance.
				Destroyed();
			}

			base.OnDestroy();
		}

		public void SetGameplayLayout(SectionMap sectionMap, CurveMap curveMap, GameplayLayout gameplayLayout)
		{
			SectionMap = sectionMap;
			CurveMap = curveMap;
			GameplayLayout = gameplayLayout;
		}

		public void PlayerStartedMoving()
		{
		}

		public void StopLevel()
		{
		}

		/// <summary>
		/// Takes the furthest section end, not the sum of lengths. For example, sections starting
		/// at 0 and 20 with lengths 20 and 15 give 35. With no sections the result is 0.
		/// </summary>
		private int GetGeneratedLevelLength()
		{
			int end = 0;
			for (int i = 0; i < SectionMap.Sections.Count; i++)
			{
				Section section = SectionMap.Sections[i];
				end = Mathf.Max(end, section.LogicalStartPosition + section.Length);
			}

			return end;
		}

		private void ConnectCameraEdges()
		{
			_cameraNotifier = CameraNotifier.Instance;
			_cameraNotifier.CameraTopPositionChanged += OnCameraTopPositionChanged;
			_cameraNotifier.CameraBottomPositionChanged += OnCameraBottomPositionChanged;
		}

		private void OnCameraTopPositionChanged(int logicalPosition, Curve curve)
		{
			GameplayLayout.TopMoved(logicalPosition);
		}

		private void OnCameraBottomPositionChanged(int logicalPosition, Curve curve)
		{
			GameplayLayout.BottomMoved(logicalPosition);
		}

		private void CloseLoadingScreen()
		{
			// first run: the app start's loading bar has waited for the tutorial level
			if (AppStartManager.LoadingProgress < 1f)
			{
				AppStartManager.LoadingProgress = 1f;
			}

			if (_loadingScreenShown && Singleton<LoadingManager>.Instance != null)
			{
				Singleton<LoadingManager>.Instance.Hide();
			}

			LoadingScreenClosed = true;
		}

		#endregion

		#region Tiles

		public static Point GetMapPos(Vector3 worldPosition)
		{
			return new Point(worldPosition);
		}

		public static Point GetMapPos(Transform transform)
		{
			return GetMapPos(transform.position);
		}

		public MapElement GetMapElementAt(Point point)
		{
			// Returns null until SetGameplayLayout has supplied a layout.
			return GameplayLayout == null ? null : GameplayLayout.GetElementAt(point);
		}

		public MapElement GetMapElementAt(int x, int y)
		{
			return GetMapElementAt(new Point(x, y));
		}

		public bool IsFree(Point point)
		{
			MapElement element = GetMapElementAt(point);
			// A point is free only if an element exists, the topmost stacked element is walkable
			// and no collision object is on it. A missing tile is never free.
			return element != null && element.TopMost.IsWalkable && element.CollisionObjectsOnMe.Count == 0;
		}

		public bool IsEmpty(int x, int y)
		{
			return GameplayLayout.IsEmpty(x, y);
		}

		public bool IsWalkable(Point point)
		{
			return GameplayLayout.IsWalkable(point, false);
		}

		public bool IsWalkable(int x, int y, bool ignoreNonWalkables, Point from)
		{
			return GameplayLayout.IsWalkable(new Point(x, y), ignoreNonWalkables, from);
		}

		/// <summary>
		/// Maps one logical row to world points. It finds the row's section, takes that section's
		/// local line at the row offset and converts each point to world space. For example,
		/// position 25 in a section starting at 20 uses local row 5. A position with no section
		/// gives an empty list.
		/// </summary>
		public List<Point> GetLine(int logicalPosition)
		{
			List<Point> line = new List<Point>();
			Section section = SectionMap.GetSectionForLogicalPosition(logicalPosition);
			if (section == null)
			{
				return line;
			}

			List<Point> sectionLine = Section.GetLine(new Point(0, logicalPosition - section.LogicalStartPosition));
			for (int i = 0; i < sectionLine.Count; i++)
			{
				line.Add(section.GetWorldPosition(sectionLine[i]));
			}

			return line;
		}

		public void AddElement(MapElement element, Point point, int logicalPosition)
		{
			GameplayLayout.AddElement(element, point, logicalPosition, true, true);
		}

		/// <summary>
		/// Elements at a point form a stack whose head is the dictionary entry. Removing an element
		/// may change the head, so the entry is deleted when the stack empties, or repointed when
		/// the head changed.
		/// </summary>
		public void RemoveElement(MapElement element, Point point)
		{
			Dictionary<Point, MapElement> elements = GameplayLayout.GetElements();
			MapElement first;
			if (!elements.TryGetValue(point, out first))
			{
				return;
			}

			MapElement newFirst = first.RemoveFromStack(element);
			if (newFirst == null)
			{
				elements.Remove(point);
			}
			else if (newFirst != first)
			{
				elements[point] = newFirst;
			}
		}

		#endregion

		#region Collisions

		public void CollisionManualEnter(ICollisionObject collisionObject, Point point)
		{
			MapElement element = GetMapElementAt(point);
			if (element != null)
			{
				element.CollisionObjectEnter(collisionObject);
			}
		}

		/// <summary>
		/// Returns false when no element is at the point, otherwise the element's own result.
		/// </summary>
		public bool CollisionManualLeave(ICollisionObject collisionObject, Point point)
		{
			MapElement element = GetMapElementAt(point);
			return element != null && element.CollisionObjectLeave(collisionObject);
		}

		public void CollisionManualTryLeave(ICollisionObject collisionObject, Point point)
		{
			MapElement element = GetMapElementAt(point);
			if (element != null)
			{
				element.CollisionObjectTryLeave(collisionObject);
			}
		}

		/// <summary>
		/// Reports a tile once, when the position has rounded to a new tile and is no more than
		/// 0.001 units behind its centre along the axis. For example, moving along +z, a z of 5.6
		/// rounds to tile 6 but its offset of -0.4 makes it wait, and a z of 6.0 triggers. Callers
		/// pass back the returned point, which stays lastPosition until the centre is reached.
		/// </summary>
		public Point CheckReachedCenter(Vector3 position, Point lastPosition, Vector3 axis, ICenterReachedNotify notify)
		{
			Point point = GetMapPos(position);
			if (point == lastPosition)
			{
				return lastPosition;
			}

			Vector3 offset = position - point.AsVector3;
			offset.y = 0f;
			if (Vector3.Dot(offset, axis) < -0.001f)
			{
				return lastPosition;
			}

			notify.ObjectCenterReached(point);

			// The notify object always hears first. The tile's element is told only when the
			// notify object is also a collision object.
			ICollisionObject collisionObject = notify as ICollisionObject;
			MapElement element = GetMapElementAt(point);
			if (collisionObject != null && element != null)
			{
				element.CollisionObjectReachCenter(collisionObject);
			}

			return point;
		}

		#endregion
	}
}
