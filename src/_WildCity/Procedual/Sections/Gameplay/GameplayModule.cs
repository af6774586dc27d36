/*
 * Base for gameplay modules that are generic over their parameter type. Each module holds an easy
 * and a hard parameter set and a difficulty curve. DGetRandom, DGetRange and DGetValue pass both
 * sets with the curve to DifficultyManager to get a value for the current difficulty. Init must
 * run before Generate, because it builds the street layout, from a copy of the street tiles, that
 * LineIsFree and subclasses rely on.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Map;
	using AdvancedInspector;
	using UnityEngine;

	[System.Serializable]
	public abstract class GameplayModule<T> : IGameplayModule where T : Parameters, new()
	{
		[SerializeField]
		protected T _easy = new T();

		[SerializeField]
		protected T _hard = new T();

		[SerializeField]
		protected AnimationCurve _difficultyCurve = DifficultyManager.DefaultDifficultyCurve;

		protected StreetLayout _streetLayout;

		protected int _distanceToLastCurve;

		public abstract int Priority { get; }

		public virtual void Init(List<Point> streetTiles, int distanceToLastCurve, int streetWidth)
		{
			_streetLayout = new StreetLayout(streetTiles, streetWidth);
			_distanceToLastCurve = distanceToLastCurve;
		}

		public abstract void Generate(ISectionPlacement sectionPlacement);

		protected int DGetRandom(RangeInt easy, RangeInt hard)
		{
			return DifficultyManager.GetRandom(easy, hard, _difficultyCurve);
		}

		protected float DGetRandom(RangeFloat easy, RangeFloat hard)
		{
			return DifficultyManager.GetRandom(easy, hard, _difficultyCurve);
		}

		protected RangeInt DGetRange(RangeInt easy, RangeInt hard)
		{
			return DifficultyManager.GetRange(easy, hard, _difficultyCurve);
		}

		protected RangeFloat DGetRange(RangeFloat easy, RangeFloat hard)
		{
			return DifficultyManager.GetRange(easy, hard, _difficultyCurve);
		}

		protected float DGetValue(float easy, float hard)
		{
			return DifficultyManager.GetValue(easy, hard, _difficultyCurve);
		}

		/// <summary>
		/// Checks x from -width/2 up to width/2 - 1 in the point's row and fails on the first
		/// occupied tile. For example, width 4 checks -2 to 1, the same columns StreetLayout's
		/// borders use.
		/// </summary>
		protected bool LineIsFree(Point point, ISectionPlacement sectionPlacement)
		{
			for (int x = -_streetLayout.StreetWidth / 2; x < _streetLayout.StreetWidth / 2; x++)
			{
				if (!sectionPlacement.IsFree(new Point(x, point.Y)))
				{
					return false;
				}
			}

			return true;
		}
	}
}
