/*
 * Opening section of a level. Its length is a difficulty-based value between two serialized
 * bounds, and its free player path is built once, starting at column 0 and sometimes stepping
 * sideways. Special visuals use the biome's start graphics when present, or else a ground filling
 * tile before the start. The gameplay fill adds a walkable row just before the section and, on
 * level 0, a blocker at (-1, 0).
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class StartSection : Section
	{
		[SerializeField]
		private GMBlockers _blockers;

		private bool _playerPathInit;
		private bool _isBeforeTutorialSection;

		[RangeValue(2, 20), SerializeField]
		private int _lengthEasy = 2;
		[RangeValue(2, 20), SerializeField]
		private int _lengthHard = 2;

		[SerializeField]
		private Point _prefabPosition = new Point(0, 3);

		public override int Length
		{
			get
			{
				// Evaluated on every read, so it follows the current difficulty; e.g. a value of
				// 4.4 rounds to 4.
				return Mathf.RoundToInt(DifficultyManager.GetValue(_lengthEasy, _lengthHard));
			}
		}

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_blockers);
		}

		public override List<Point> GetFreePlayerPath()
		{
			// Built once; later calls return the same list even if Length has changed since.
			if (_playerPathInit == false)
			{
				_playerPathInit = true;
				_freePlayerPath = new List<Point>();

				var halfWidth = StreetWidth/2;
				var currentY = 0;
				var point = new Point(0, currentY);
				for (int i = 0; i < Length; i++)
				{
					_freePlayerPath.Add(new Point(point.X, currentY));
					if (StraightPlayerPath == false)
					{
						// Integer Random.Range excludes its max, so xStep is -1, 0 or 1, with -1
						// dropped at the left edge and 1 at the right; for width 8, X stays within
						// -4 to 3.
						var xStep = Random.Range(point.X == -halfWidth ? 0 : -1, point.X == halfWidth - 1 ? 1 : 2);
						if (xStep != 0)
						{
							if (Random.Range(0, 100) < DifficultyManager.PlayerPathCurvinessPercent)
							{
								// A sideways step adds a second point on the same row, so the path
								// can hold more points than Length.
								_freePlayerPath.Add(new Point(point.X + xStep, currentY));
								point.X += xStep;
							}
						}
					}
					currentY++;
				}
			}

			return _freePlayerPath;
		}

		public void MarkBeforeTutorial()
		{
			_isBeforeTutorialSection = true;
		}

		protected override void CreateSpecialVisuals()
		{
			var graphicsSection = CurrentCurve.Biome.StartSection;
			if (graphicsSection != null)
			{
				EnviormentGraphicsPlacer.PlaceGraphics(graphicsSection.GraphicsSection, LogicalStartPosition, CurrentCurve, true, _genericGraphicsLayout);
				// Lanes start 10 rows before the section and run to the graphics section's length,
				// all flagged false.
				for (int i = -10; i < graphicsSection.GraphicsSection.Length; i++)
				{
					SectionMapGenerator.RegisterHorizontalLane(i + LogicalStartPosition, false);
				}
			}
			else
			{
				Procedual.SpecialVisuals.PlaceLevelFillingTile(-15 + LogicalStartPosition, CurrentCurve, 15, CurrentCurve.Biome.DefaultGroundMesh);
			}

		}

		protected internal override void OnCreateSection() { }

		protected override void FillGameplayLayout()
		{
			base.FillGameplayLayout();

            // Row -1 lies just before the section; width 8 covers columns -4 to 3.
            for (int i = -_streetWidth / 2; i < _streetWidth / 2; i++)
		    {
                var position = new Point(i, -1);
                AddGameplayElement(position, new MapElementWalkable(), true, true);
            }

			if (MapManager.Instance.Parameters.LevelNumber == 0)
			{
				var blockerElement = new MapElementBlocker(GraphicsSections.BiomeType.City, true, false, null);
				AddGameplayElement(new Point(-1, 0), blockerElement, true, true);
			}
		}
	}
}
