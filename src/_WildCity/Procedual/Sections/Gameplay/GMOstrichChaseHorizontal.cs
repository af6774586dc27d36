/*
 * Horizontal enemy module that places one block of consecutive lanes, all entering from the same
 * side at one speed. Each lane's first spawn is delayed by _chaseDelayPerLane more than the lane
 * before. A trail mesh across the level marks each lane when set; otherwise the base crossing
 * visual is used.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using ProceduralToolkit;
	using UnityEngine;

	[System.Serializable]
	public class GMOstrichChaseHorizontal : GMHorizontalEnemies
	{
		[SerializeField]
		private VaryingLengthMesh _trailMesh;

		[SerializeField, AdvancedInspector.RangeValue(0f, 5f)]
		private float _chaseDelayPerLane = 0.4f;

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			// The lane count is clamped to the section length, and zero places nothing.
			int laneCount = Mathf.Clamp(DGetRandom(_easy.Amount, _hard.Amount), 0, sectionPlacement.Length);
			if (laneCount == 0)
			{
				return;
			}

			// Random.Range with int arguments excludes the upper bound, so the block always fits:
			// Length 5 with 3 lanes gives starts 0 to 2.
			int firstLine = Random.Range(0, sectionPlacement.Length - laneCount + 1);
			SpawnFrom spawnFrom = _spawnFrom;
			if (spawnFrom == SpawnFrom.Both)
			{
				spawnFrom = RandomE.Chance(0.5f) ? SpawnFrom.Right : SpawnFrom.Left;
			}

			float initialSpawnDelay = DGetRandom(_easy.InitialSpawnDelay, _hard.InitialSpawnDelay);
			float speedMultiplier = DGetRandom(_easy.SpeedMultiplier, _hard.SpeedMultiplier);
			for (int i = 0; i < laneCount; i++)
			{
				// Delays grow per lane: a base of 0.5 with 0.4 per lane gives 0.5, 0.9 and 1.3.
				PlaceLane(firstLine + i, spawnFrom, initialSpawnDelay + i * _chaseDelayPerLane, speedMultiplier, sectionPlacement);
			}
		}

		protected override void AddSpawn(Point point, SpawnFrom spawnFrom, ISectionPlacement sectionPlacement, ISpawner spawner)
		{
			if (_trailMesh == null)
			{
				base.AddSpawn(point, spawnFrom, sectionPlacement, spawner);
				return;
			}

			sectionPlacement.AddGraphicsElement(
				new Point(LevelGenerator.TotalLevelWidth.min, point.Y),
				_trailMesh.GetMesh(LevelGenerator.TotalLevelWidth.max - LevelGenerator.TotalLevelWidth.min),
				Direction.D180
			);
		}
	}
}
