/*
 * Runs powerups during a level. Initialize must run first: it builds the PowerupMap schedule and
 * the lists that RegisterPowerupSpawn, SpawnPowerups and GetAfterCurveSectionPowerup rely on.
 * Level generation then registers each chosen point and type, and SpawnPowerups later places every
 * registered pickup on the gameplay layout. LaunchPowerUp activates at most one powerup at a time,
 * and Update drives it every frame. A launch during Dash is held until the Dash finishes and
 * OnPowerupFinished starts it. Powerup assets are loaded from Resources by type through
 * GetPowerupFromEnum.
 */
using System;
using AdvancedInspector;
using CloudOnce;
using DG.Tweening;
using GameAnalyticsSDK;
using Google2u;
using THUtils;
using ProceduralToolkit;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.Procedual;
using _WildCity.UI;
using Unitilities.Tuples;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace _WildCity.PowerUp
{
	public class PowerupManager : Singleton<PowerupManager> 
	{

		#region serialized

		[SerializeField]
		private PowerupType _debugPowerup;

		[SerializeField]
		private AnimationCurve _blinkCurve;

		[SerializeField]
		private Material _powerupMaterial;

		[SerializeField]
		private bool _useDebugPowerup;

		[SerializeField]
		private bool _overrideItemAmount;

		[SerializeField, Inspect("DoCustomItemAmount")]
		private int _customItemAmount;

		[SerializeField]
		public bool OverrideItemLevel;

		[SerializeField, Inspect("DoCustomItemLevel")]
		public int CustomItemLevel;

		[SerializeField] private int _distanceToStart = 15;
		[SerializeField] private int _distanceToEnd = 20;
		#endregion
		public PowerupMap CurrentPowerupMap;

		private bool _powerupsUsed;
		private Sequence _materialTween;
		private int _powerupsUsedThisSession;

		/// <summary>
		/// Holds the powerup requested while Dash was active. A second request during the same Dash
		/// overwrites the first, so only the latest one is launched.
		/// </summary>
		private PowerupType? _afterDashPowerup;
		/// <summary>
		/// Holds the level points and powerup types collected by RegisterPowerupSpawn. It is
		/// replaced by a new list on each Initialize.
		/// </summary>
		private List<Tuple2<Point, PowerupType>> _registeredPowerups;
		private List<PowerupType> _afterCurvePowerupTypes;
		private List<PowerupType> _notSpawnedPowerups;

		public event Action PowerupUsed;

		protected virtual void OnPowerupUsed()
		{
			Action handler = PowerupUsed;
			if (handler != null) handler();
		}


		/// <summary>
		/// Counts registrations, not placed scene objects, against the amount copied from the
		/// PowerupMap in Initialize.
		/// </summary>
		public bool AllPowerupsPlaced {
			get { return _registeredPowerups.Count == SpawnedPowerupsAmount; }
		}

		public int CustomItemAmount {
			get { return _customItemAmount; }
		}

		public PowerupType DebugPowerup {
			get { return _debugPowerup; }
		}

		public bool OverrideItemAmount {
			get { return _overrideItemAmount; }
		}

		public int PowerupsUsedThisSession {
			get { return _powerupsUsedThisSession; }
		}

		public bool UseDebugPowerup {
			get { return _useDebugPowerup; }
		}

		public PowerupBase ActivePowerup
		{
			get;
			private set;
		}

		public int SpawnedPowerupsAmount
		{
			get;
			private set;
		}

		private void Start ()
		{
			_useDebugPowerup = false;
		}
		
		// Update is called once per frame
		private void Update ()
		{
			// Only the active powerup is ticked. Nothing runs between OnPowerupFinished clearing
			// it and the next launch.
			if (ActivePowerup != null)
			{
				ActivePowerup.DoUpdate();
			}
		}

		/// <summary>
		/// Rebuilds all per-level state. The PowerupMap constructor reads UseDebugPowerup and the
		/// override settings from this same instance, so those must be set before this call.
		/// </summary>
		public void Initialize(int levelLength) 
		{
			_registeredPowerups = new List<Tuple2<Point, PowerupType>>();
			CurrentPowerupMap = new PowerupMap(levelLength, _distanceToStart, _distanceToEnd);
            SpawnedPowerupsAmount = CurrentPowerupMap.SpawnedPowerupAmount;
			_notSpawnedPowerups = new List<PowerupType>();
			// Keeps unlocked types whose follow-up sections include an AfterCurveSection. Dash is
			// added when none qualify, so GetAfterCurveSectionPowerup always has a list to draw
			// from.
			_afterCurvePowerupTypes = PlayerInventory.UnlockedPowerupTypes().Where(p => GetPowerupFromEnum(p).SectionsAfterPowerup.Any(s => s is AfterCurveSection)).ToList();
			if (_afterCurvePowerupTypes.Count == 0)
			{
				_afterCurvePowerupTypes.Add(PowerupType.Dash);
			}
		}
		
		/// <summary>
		/// Launchs the power up.
		/// </summary>
		/// <param name="type">Type.</param>
		public void LaunchPowerUp(PowerupType type)
		{
			// A running Dash is never interrupted: the new type is queued and the method returns
			// early. Any other active powerup is cancelled and replaced, so no more than one is
			// active.
			if (ActivePowerup != null)
			{
				if (ActivePowerup.Type == PowerupType.Dash)
				{
					_afterDashPowerup = type;
					return;
				}
				
				ActivePowerup.Cancel();
			}

			ActivePowerup = GetPowerupFromEnum(type);
			ActivePowerup.Init(OnPowerupFinished);
			PowerupUI.Instance.DoFadeIn(type);
			GameAnalytics.NewDesignEvent("activatepowerup:" + type, 1);
			TrackingHandler.TrackEvent("powerup", "used", type.ToString());

			// The persistent cloud counter only increases once the stored availability time has
			// passed. The session counter increases on every launch.
			if (DateTime.Now >= CloudVariables.PowerupBoxAvailable)
			{
				CloudVariables.PowerupsUsed++;
			}
			_powerupsUsedThisSession++;

			_powerupsUsed = true;

			if (_materialTween != null) {
				_materialTween.Kill();
			}
			
			// Resets the material glow, then schedules the blink to fill the final stretch of the
			// powerup's time. Example: TimeLeft 10 and a last curve key at 3 give a 7-second wait,
			// then a 3-second tween of _colorMultiplier to 1. When TimeLeft is below the curve
			// length, the wait clamps to 0. Any earlier tween is killed first so two blinks never
			// overlap.
			_powerupMaterial.SetFloat("_colorMultiplier", 0);
			float lastTime = _blinkCurve[_blinkCurve.length-1].time;
			float wait = Mathf.Max(ActivePowerup.TimeLeft - lastTime, 0);
			
			_materialTween = DOTween.Sequence();
			_materialTween.AppendInterval(wait);
			_materialTween.Append(_powerupMaterial.DOFloat(1, "_colorMultiplier", lastTime).SetEase(_blinkCurve));

			OnPowerupUsed();
		}
		
		/// <summary>
		/// Spawns the tutorial powerup if a powerup tutorial is active and all registered powerups
		/// </summary>
		public void SpawnPowerups()
		{
			// The tutorial powerup is placed at the origin point in addition to the registered
			// ones. Every pickup here is placed instantly, without the fly-in.
			if (TutorialManager.Instance.PowerupTutorialActive.HasValue)
			{
				SpawnPowerup(new Point(0, 0), TutorialManager.Instance.PowerupTutorialActive.Value, true);
			}
			
			for (int i = 0; i < _registeredPowerups.Count; i++)
			{
				SpawnPowerup(_registeredPowerups[i].first, _registeredPowerups[i].second, true);
			}
		}
		
		/// <summary>
		/// Spawns the power up.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="powerupType">Powerup type.</param>
		/// <param name="placeInstantly">If set to <c>true</c> place instantly.</param>
		public void SpawnPowerup(Point pos, PowerupType powerupType, bool placeInstantly = false)
		{
			// Reads the element already at the point before adding the pickup, then tells that
			// element the pickup entered it.
			MapElement element = MapManager.Instance.GameplayLayout.GetElementAt(pos);
			MapElementPowerup powerup = new MapElementPowerup(powerupType);
			int curveLogicalPosition = MapManager.Instance.CurveMap.GetLogicalPositionForStreetWorlPos(pos);
			MapManager.Instance.GameplayLayout.AddElement(powerup, pos, curveLogicalPosition , true, true);	
			element.CollisionObjectEnter(powerup);
			
			if (!placeInstantly)
			{
				// Only pickups placed later in a run animate in.
				powerup.FlyIn();
			}
		}

		/// <summary>
		/// Registers the power up spawn and checks whether a compatible section can be placed
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="nextPowerup">Next powerup.</param>
		/// <param name="placeCompatibleSectionAfter">If set to <c>true</c> place compatible section after.</param>
		public void RegisterPowerupSpawn(Point point, PowerupType nextPowerup, bool placeCompatibleSectionAfter = false)
		{
			// Records exactly one entry per call. When the type needs a follow-up section that
			// cannot be arranged, it is swapped for a random easy type. A type whose own type is
			// already easy is kept even if its section fails.
			PowerupBase powerup = GetPowerupFromEnum(nextPowerup);

			if (powerup.SectionsAfterPowerup.Count == 0)
			{
				placeCompatibleSectionAfter = false;
			} 
			
			if (placeCompatibleSectionAfter)
			{
				List<Section> sectionsToPrefer = SectionAtlas.GetLevelCompatibleSections(powerup.SectionsAfterPowerup);

				// No section in the atlas suits this level, so no follow-up section is spawned.
				if (sectionsToPrefer.Count == 0)
				{
					if (!CurrentPowerupMap.EasyPowerupsToUse.Contains(nextPowerup))
					{
						nextPowerup = RandomE.GetRandom(CurrentPowerupMap.EasyPowerupsToUse);
					}
					_registeredPowerups.Add(new Tuple2<Point, PowerupType>(point, nextPowerup));
					return;
				}
				
				bool foundSection;
				Section section = SectionAtlas.GetPlacableSectionFromList(sectionsToPrefer, out foundSection);

				// A section is rejected when the next curve is closer than the powerup requires,
				// even if a placeable one was found.
				if (powerup.MinDistanceToCurve > SectionMap.ContinuousParameters.DistanceToNextCurve)
				{
					foundSection = false;
				}

				if (foundSection)
				{
					SectionMapGenerator.SpawnNext(UnityEngine.Object.Instantiate(section));
				}
				else if (!CurrentPowerupMap.EasyPowerupsToUse.Contains(nextPowerup))
				{
					Debug.LogWarning(string.Format("could not place powerup {0}, placing fallback one", nextPowerup));
					nextPowerup = RandomE.GetRandom(CurrentPowerupMap.EasyPowerupsToUse);
				}
			}
		
			_registeredPowerups.Add(new Tuple2<Point, PowerupType>(point, nextPowerup));
		}

		public PowerupType GetAfterCurveSectionPowerup(PowerupType wantedPowerup)
		{
			// Returns the wanted type if it has an after-curve section. Otherwise the wanted type
			// is recorded in _notSpawnedPowerups and a random after-curve type is returned
			// instead.
			if (_afterCurvePowerupTypes.Contains(wantedPowerup))
			{
				return wantedPowerup;
			}
			else
			{
				_notSpawnedPowerups.Add(wantedPowerup);
				return RandomE.GetRandom(_afterCurvePowerupTypes);
			}
		}

		private void OnPowerupFinished()
		{
			ActivePowerup = null;
			PowerupUI.Instance.DoFadeOut();
			_powerupMaterial.SetFloat("_colorMultiplier", 0);

			// ActivePowerup is already null here, so the queued launch takes the normal path
			// instead of being queued again behind Dash.
			if (_afterDashPowerup.HasValue)
			{
				LaunchPowerUp(_afterDashPowerup.Value);
				_afterDashPowerup = null;
			}
		}

		#region static

		/// <summary>
		/// Loads a fresh reference on each call. Types without a case return null.
		/// </summary>
		public static PowerupBase GetPowerupFromEnum(PowerupType type)
		{
			switch (type)
			{
				case PowerupType.SlowMotion:
					return Resources.Load<PowerupBase>("Powerup/SlowMotionPowerup");
				case PowerupType.CoinMagnet:
					return Resources.Load<PowerupBase>("Powerup/CoinMagnetPowerup");
				case PowerupType.RescueRing:
					return Resources.Load<PowerupBase>("Powerup/RescueRingPowerup");
				case PowerupType.BirdCall:
					return Resources.Load<PowerupBase>("Powerup/BirdCallPowerup");
                case PowerupType.Shield:
					return Resources.Load<PowerupBase>("Powerup/ShieldPowerup");
				case PowerupType.Dash:
					return Resources.Load<PowerupBase>("Powerup/DashPowerup");
				case PowerupType.Invincibility:
					return Resources.Load<PowerupBase>("Powerup/InvincibilityPowerup");
				case PowerupType.PowerShot:
					return Resources.Load<PowerupBase>("Powerup/PowerShotPowerup");
				case PowerupType.HordeCall:
					return Resources.Load<PowerupBase>("Powerup/HordeCallPowerup");
				default:
					return null;
			}
		}
		
		/// <summary>
		/// Named by the Inspect attributes on CustomItemLevel and _customItemAmount; each returns
		/// its override flag.
		/// </summary>
		public bool DoCustomItemLevel() {
			return OverrideItemLevel;
		}
		
		public bool DoCustomItemAmount() {
			return OverrideItemAmount;
		}
		
		/// <summary>
		/// Builds, per level, a queue of level positions and types spread evenly between the start
		/// and end margins. It also builds EasyPowerupsToUse, the fallback pool that is Dash when
		/// no unlocked easy type can be placed.
		/// </summary>
		public class PowerupMap
		{
			public readonly List<PowerupType> EasyPowerupsToUse;
			private readonly List<PowerupType> _easyPlaceablePowerups = new List<PowerupType>()
			{
				PowerupType.BirdCall,
				PowerupType.CoinMagnet,
				PowerupType.Invincibility,
				PowerupType.Shield,
				PowerupType.SlowMotion,
			};
			
			public int SpawnedPowerupAmount { get; private set; }
			public PowerupType? TutorialPowerup { get; private set; }

			private Queue<Tuple2<int, PowerupType>> _powerupsToSpawn;

			public PowerupMap(int levelLength, int distanceToStart, int distanceToEnd)
			{
				IList<PowerupType> typesThatCanBeplaced = FilterPlaceablePowerups(PlayerInventory.UnlockedPowerupTypes());

				EasyPowerupsToUse = typesThatCanBeplaced.Where(s => _easyPlaceablePowerups.Contains(s)).ToList();

				
				if (EasyPowerupsToUse.Count == 0)
				{
					EasyPowerupsToUse.Add(PowerupType.Dash);
				}

				// The debug override replaces only the spawn candidates. EasyPowerupsToUse is
				// already built from the real unlocked types.
				if (PowerupManager.Instance.UseDebugPowerup)
				{
					typesThatCanBeplaced = new List<PowerupType>{PowerupManager.Instance.DebugPowerup};
				}
				
				RandomBucket<PowerupType> bucket = new RandomBucket<PowerupType>(bucketAmount: 2, keepOldItems: false, distinctValues: typesThatCanBeplaced);
				List<PowerupType> powerupsToPlace = new List<PowerupType>();
				
				_powerupsToSpawn = new Queue<Tuple2<int, PowerupType>>();
				int powerupAmount = GetPowerupAmount();

				// An empty candidate list or a non-positive amount leaves the queue empty and the
				// amount at zero.
				if (powerupAmount <= 0 || typesThatCanBeplaced.Count == 0)
				{
					SpawnedPowerupAmount = 0;
					return;
				}
				
				SpawnedPowerupAmount = powerupAmount;
				for (int i = 0; i < powerupAmount; i++)
				{
					powerupsToPlace.Add(bucket.Next);
				}

				// Positions start at distanceToStart and span the remaining length. Example:
				// length 200 with margins 15 and 20 leaves 165. Four powerups are spaced 165 / 3 =
				// 55 apart, at 15, 70, 125 and 180. A single powerup goes to 15 + 82 = 97.
				levelLength -=  distanceToStart + distanceToEnd;
				if (powerupAmount <= 1)
				{
					_powerupsToSpawn.Enqueue(new Tuple2<int, PowerupType>(distanceToStart + levelLength / 2, powerupsToPlace[0]));
				}
				else
				{
					int distanceBetweenPowerups = levelLength / (powerupAmount - 1);
					for (int i = 0; i < powerupsToPlace.Count; i++)
					{
						_powerupsToSpawn.Enqueue(new Tuple2<int,PowerupType>(distanceToStart + (i * distanceBetweenPowerups), powerupsToPlace[i]));
						// The logged value is the offset past distanceToStart, not the queued
						// position.
						Debug.Log(string.Format("Placing powerup {0} at {1}", powerupsToPlace[i], i * distanceBetweenPowerups));
					}
				}
			}


			/// <summary>
			/// Returns entries in the order they were spaced, and null once all have been taken.
			/// </summary>
			public Tuple2<int, PowerupType> GetNextPowerup()
			{
				if (_powerupsToSpawn.Count > 0)
				{
					return _powerupsToSpawn.Dequeue();
				}
				else
				{
					return null;
				}
			}
			
			/// <summary>
			/// Keeps a type if it needs no follow-up section, or if the atlas holds at least one of
			/// the sections it needs.
			/// </summary>
			IList<PowerupType> FilterPlaceablePowerups(List<PowerupType> unlockedPowerupTypes)
			{
				List<PowerupType> filteredPowerupTypes = new List<PowerupType>();
				
				foreach (var item in unlockedPowerupTypes)
				{
					PowerupBase powerup = GetPowerupFromEnum(item);

					if (powerup.SectionsAfterPowerup.Count == 0)
					{
						filteredPowerupTypes.Add(item);
					}
					else if (SectionAtlas.HasAnySection(powerup.SectionsAfterPowerup))
					{
						filteredPowerupTypes.Add(item);
					}
				}

				return filteredPowerupTypes;
			}
			
			/// <summary>
			/// Uses the selected animal's amount, or zero when its stamina is zero or below. The
			/// inspector override replaces both, even at zero stamina. One is then subtracted for
			/// an active tutorial, because SpawnPowerups places the tutorial powerup separately.
			/// Example: amount 3 with a tutorial returns 2. An override of 0 with a tutorial
			/// returns -1, which the constructor treats as none.
			/// </summary>
			private int GetPowerupAmount()
			{
				PlayerInventory.AnimalLevelInfo animalInfo = PlayerInventory.GetAnimalInfo(PlayerInventory.SelectedAnimalType);
				
				SpawnedPowerupAmount = animalInfo.PowerupAmount;
				if (animalInfo.Stamina <= 0)
				{
					SpawnedPowerupAmount = 0;
				}
				
				if (PowerupManager.Instance.OverrideItemAmount)
				{
					SpawnedPowerupAmount = PowerupManager.Instance.CustomItemAmount;
				}
				
				int realPowerupAmount = SpawnedPowerupAmount;
				if (TutorialManager.Instance.PowerupTutorialActive.HasValue)
				{
					realPowerupAmount--;
				}

				return realPowerupAmount;
			}
		}
		#endregion
	}
}
