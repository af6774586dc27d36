/*
 * Places blockers that switch between a safe and a blocking prefab on random street tiles off the
 * player's free path. Each placed blocker draws its own safe time, block time and shake strength
 * from the easy and hard settings. Each one is registered both as a gameplay element and as a
 * collision object.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;
	using AdvancedInspector;
	using ProceduralToolkit;
	using THUtils;
	using UnityEngine;

	[System.Serializable]
	public class GMBlockersTimed : GameplayModule<GMBlockersTimed.ParametersBlockersTimes>
	{
		[SerializeField]
		private GameObject _blockerSafePrefab;

		[SerializeField]
		private GameObject _blockerBlockingPrefab;

		[System.Serializable]
		public class ParametersBlockersTimes : Parameters
		{
			[RangeValue(0f,20f)]
			public RangeFloat SafeTime = new RangeFloat(1,5);

			[RangeValue(0f,20f)]
			public RangeFloat BlockTime = new RangeFloat(1,5);

			/// <summary>
			/// ShakeTime is a single value rather than a range, so every blocker in a section
			/// shakes for the same time.
			/// </summary>
			public float ShakeTime = 1;
			[RangeValue(0f,20f)]
			public RangeFloat ShakeStrength = new RangeFloat(1,2);
		}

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
			
			_streetLayout.ClearFreePath(sectionPlacement.GetFreePlayerPath());
			List<Point> freePoints =  _streetLayout.AllTiles.GetRandomAmount(amount);
			
			for (int i = 0; i < freePoints.Count; i++)
			{
				Point point = freePoints[i];
				// Only walkable tiles get a blocker, so fewer than Amount may appear.
				if (sectionPlacement.IsWalkable(point) )
				{
					MapElementBlockerTimed blocker = new MapElementBlockerTimed(
						_blockerBlockingPrefab, 
						_blockerSafePrefab, 
						
						DGetRandom(_easy.SafeTime, _hard.SafeTime),
						DGetRandom(_easy.BlockTime, _hard.BlockTime),
						DGetValue(_easy.ShakeTime, _hard.ShakeTime),
						DGetRange(_easy.ShakeStrength, _hard.ShakeStrength)
					);
					
					sectionPlacement.AddGameplayElement(point, blocker);
					sectionPlacement.AddCollisionObject(point, blocker);
				}
			}
		}

	}
}
