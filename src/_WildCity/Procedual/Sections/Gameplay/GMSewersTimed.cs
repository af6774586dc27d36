/*
 * Gameplay module that places timed sewers, which switch between an open and a closed prefab.
 * Closed, open and shake times and the shake strength range come from the _easy and _hard
 * parameter sets. Candidates are walkable, non-sidewalk street tiles. Each chosen tile gets one
 * MapElementTimedSewer, registered both as a gameplay element and as a collision object.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;
	using AdvancedInspector;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMSewersTimed : GameplayModule<GMSewersTimed.ParametersSewersTimed>
	{
		[System.Serializable]
		public class ParametersSewersTimed : Parameters
		{
			[RangeValue(0f, 20f)]
			public RangeFloat ClosedTime = new RangeFloat(2, 5);

			[RangeValue(0f, 20f)]
			public RangeFloat OpenTime = new RangeFloat(1, 3);

			public float ShakeTime = 1;
			[RangeValue(0f, 20f)]
			public RangeFloat ShakeStrength = new RangeFloat(0.05f, 0.15f);
		}

		[SerializeField]
		private GameObject _sewerClosedPrefab;

		[SerializeField]
		private GameObject _sewerOpenPrefab;

		public override int Priority
		{
			get
			{
				return 500;
			}
		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			int amount = DGetRandom(_easy.Amount, _hard.Amount);

			// Unlike GMSewers there is no early return, so this runs even when the drawn amount is
			// zero.
			_streetLayout.ClearFreePath(sectionPlacement.GetFreePlayerPath());
			List<Point> streetPoints = _streetLayout.AllTiles.FindAll(tile => !sectionPlacement.IsLocalXPositionSidewalk(tile.X) && sectionPlacement.IsWalkable(tile));
			List<Point> sewerPoints = streetPoints.GetRandomAmount(amount);

			for (int i = 0; i < sewerPoints.Count; i++)
			{
				Point point = sewerPoints[i];
				// Walkability is checked again just before each sewer is placed.
				if (sectionPlacement.IsWalkable(point))
				{
					MapElementTimedSewer sewer = new MapElementTimedSewer(
						_sewerOpenPrefab,
						_sewerClosedPrefab,
						DGetRandom(_easy.ClosedTime, _hard.ClosedTime),
						DGetRandom(_easy.OpenTime, _hard.OpenTime),
						DGetValue(_easy.ShakeTime, _hard.ShakeTime),
						DGetRange(_easy.ShakeStrength, _hard.ShakeStrength)
					);

					// The same sewer instance is added twice, so its gameplay timing and its
					// collision use one shared object.
					sectionPlacement.AddGameplayElement(point, sewer);
					sectionPlacement.AddCollisionObject(point, sewer);
				}
			}
		}
	}
}
