/*
 * Places an Aperoller that rolls across the street between two ape elements standing at the street
 * edges, and plays the apes' push and receive animations as it moves. Generate picks a side and
 * creates both apes, a patrolling spawner and a trail mesh, then subscribes to the spawner's
 * Spawned event. Each spawned Aperoller is stored in _apeHolders together with its side and apes.
 * The movement handlers look it up there until Deactivated unsubscribes them and removes the
 * entry.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using _WildCity.Procedual.GraphicsSections;
	using AdvancedInspector;
	using ProceduralToolkit;
	using UnityEngine;

	[System.Serializable]
	public class GMAperoller : GameplayModule<GMAperoller.ParametersAperoller>
	{
		[SerializeField]
		private MovingSpawnGroup _aperollerSpawnGroup;

		[SerializeField]
		private VaryingLengthMesh _trailMesh;

		[SerializeField]
		private Transform _monkeyPrefab;

		/// <summary>
		/// Maps each live Aperoller to the apes placed alongside it, so the shared handlers know
		/// which apes to animate.
		/// </summary>
		private Dictionary<Aperoller, ApeHolder> _apeHolders = new Dictionary<Aperoller, ApeHolder>();

		public override int Priority
		{
			get
			{
				return 10;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			int enemyCount = DGetRandom(_easy.Amount, _hard.Amount);
			List<int> lines = new List<int>();
			for (int i = 0; i < enemyCount; i++)
			{
				// Width is at least 6; for width 8 the apes stand at X -4 and 3, and the roller
				// starts one tile inside them, at -3 or 2.
				int width = Mathf.Max(6, _streetLayout.StreetWidth);
				Point point;
				point = new Point();
				Point spawnPointLeft = new Point(-width / 2, 0);
				Point spawnPointRight = new Point(width / 2 - 1, 0);

				SpawnFrom spawnFrom = RandomE.Chance(0.5f) ? SpawnFrom.Right : SpawnFrom.Left;
				float dir = 0;
				switch (spawnFrom)
				{
					case SpawnFrom.Left:
						point = spawnPointLeft + new Point(1, 0);
						dir = 180;
						break;
					case SpawnFrom.Right:
						point = spawnPointRight + new Point(-1, 0);
						dir = 0;
						break;
				}

				// With width 8 the pause index is 5 and the trail mesh below is 6 tiles long.
				int pauseIndex = width - 3;
				dir = sectionPlacement.ConvertRelativeToAbsoluteDirection(dir);

				// Every candidate point has Y 0, so once a roller is placed the lines check
				// rejects all later iterations and a section gets at most one roller and one pair
				// of apes.
				if (LineIsFree(point, sectionPlacement) && !lines.Contains(point.Y))
				{
					lines.Add(point.Y);
					float speedMultiplier = DGetValue(_easy.SpeedMultiplier, _hard.SpeedMultiplier);

					Aperoller.AperollerParameters parameters = new Aperoller.AperollerParameters(
						DGetValue(_easy.PauseDuration, _hard.PauseDuration),
						pauseIndex
					);

					MapElementApeRollerApe apeLeft = new MapElementApeRollerApe();
					apeLeft.SetPrefab(_monkeyPrefab.gameObject, null, SectionDirection.Right);
					apeLeft.SetRotationOffsetAbsolute(180 + sectionPlacement.RotationOffset);
					sectionPlacement.AddGameplayElement(spawnPointLeft, apeLeft);

					MapElementApeRollerApe apeRight = new MapElementApeRollerApe();
					apeRight.SetPrefab(_monkeyPrefab.gameObject, null, SectionDirection.Right);
					apeRight.SetRotationOffsetAbsolute(sectionPlacement.RotationOffset);
					sectionPlacement.AddGameplayElement(spawnPointRight, apeRight);

					PatrolingEnemySpawner<Aperoller.AperollerParameters> spawner = new PatrolingEnemySpawner<Aperoller.AperollerParameters>(
						parameters
					);
					// The lambda captures this iteration's side and apes, so the spawned roller is
					// tied to them.
					spawner.Spawned += enemy => SpawnerOnSpawned(enemy, spawnFrom, apeLeft, apeRight);
					spawner.Group = _aperollerSpawnGroup;

					spawner.Init(
						dir,
						sectionPlacement.SectionDirection,
						new RangeFloat(1, 2),
						int.MaxValue,
						1,
						true,
						speedMultiplier,
						new RangeInt(0, 0),
						false,
						0
					);

					sectionPlacement.AddGameplayElement(point, spawner);

					sectionPlacement.AddGraphicsElement(
						point,
						_trailMesh.GetMesh(pauseIndex + 1),
						spawnFrom == SpawnFrom.Left ? Direction.D180 : Direction.D0
					);
				}

				// Only on the first iteration and only in a park biome, a horizontal lane is
				// registered at the section start and side ground is placed on both sides, whether
				// or not a roller was placed.
				if (i == 0 && sectionPlacement.CurrentCurve.Biome.BiomeType == BiomeType.Park)
				{
					int startPosition = sectionPlacement.SectionStartPosition;
					SectionMapGenerator.RegisterHorizontalLane(startPosition, false);
					SpecialVisuals.PlaceSideGropund(startPosition, sectionPlacement.CurrentCurve, 1, true, null);
					SpecialVisuals.PlaceSideGropund(startPosition, sectionPlacement.CurrentCurve, 1, false, null);
				}
			}
		}

		private void SpawnerOnSpawned(MovingEnemyBase movingEnemyBase, SpawnFrom spawnFrom, MapElementApeRollerApe apeLeft, MapElementApeRollerApe apeRight)
		{
			Aperoller aperoller = (Aperoller)movingEnemyBase;
			// Dictionary.Add throws if the same Aperoller is registered again before
			// AperollerOnDeactivated removes it.
			_apeHolders.Add(aperoller, new ApeHolder(spawnFrom, apeLeft, apeRight));
			aperoller.PointReached += AperollerOnPointReached;
			aperoller.StartMovement += AperollerOnStartMovement;
			aperoller.Deactivated += AperollerOnDeactivated;
		}

		/// <summary>
		/// Unsubscribes the three handlers attached in SpawnerOnSpawned so they stop firing before
		/// the entry is removed.
		/// </summary>
		private void AperollerOnDeactivated(Aperoller aperoller)
		{
			aperoller.PointReached -= AperollerOnPointReached;
			aperoller.StartMovement -= AperollerOnStartMovement;
			aperoller.Deactivated -= AperollerOnDeactivated;
			_apeHolders.Remove(aperoller);
		}

		private void AperollerOnStartMovement(Aperoller aperoller, bool fromStart)
		{
			ApeHolder holder = _apeHolders[aperoller];
			// The left ape pushes when fromStart is true for a left-spawned roller or false for a
			// right-spawned one; in every other case the right ape pushes.
			bool isLeft = holder.SpawnFrom == SpawnFrom.Left && fromStart || holder.SpawnFrom == SpawnFrom.Right && !fromStart;
			if (isLeft)
			{
				holder.ApeLeft.AnimPush();
			}
			else
			{
				holder.ApeRight.AnimPush();
			}
		}

		private void AperollerOnPointReached(Aperoller aperoller, bool start)
		{
			ApeHolder holder = _apeHolders[aperoller];
			// Uses the same mapping as the push: start true for a left-spawned roller, or false
			// for a right-spawned one, is caught by the left ape.
			bool isLeft = holder.SpawnFrom == SpawnFrom.Left && start || holder.SpawnFrom == SpawnFrom.Right && !start;
			if (isLeft)
			{
				holder.ApeLeft.AnimReceive();
			}
			else
			{
				holder.ApeRight.AnimReceive();
			}
		}

		[System.Serializable]
		public class ParametersAperoller : Parameters
		{
			public float SpeedMultiplier = 1;
			public float PauseDuration = 0.5f;
		}

		private class ApeHolder
		{
			public SpawnFrom SpawnFrom;
			public MapElementApeRollerApe ApeLeft;
			public MapElementApeRollerApe ApeRight;

			public ApeHolder(SpawnFrom spawnFrom, MapElementApeRollerApe apeLeft, MapElementApeRollerApe apeRight)
			{
				SpawnFrom = spawnFrom;
				ApeLeft = apeLeft;
				ApeRight = apeRight;
			}
		}

		protected enum SpawnFrom
		{
			Left,

			Right
		}
	}
}
