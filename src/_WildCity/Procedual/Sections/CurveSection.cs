/*
 * Makes the street turn. OnCreateSection flips the shared direction between left and right, works
 * out the corner's world position, spawns a CurveSpaceSection sized to the street width as the
 * next section, and records where this curve sits and how far away the next one is.
 * InitializeSection then builds a Curve from the stored corner and direction plus the previous
 * section's biome, makes it current and registers it with the curve map. The gameplay fill lays
 * walkable tiles that each carry a CameraTurnTrigger, which calls Player.Turn once the player
 * enters or jumps toward the curve.
 */
using System.Collections.Generic;
using UnityEngine;
using ProceduralToolkit;
using THUtils;
using _WildCity.Map;
using _WildCity.Procedual.GameplayModules;

namespace _WildCity.Procedual.Sections
{
	public class CurveSection : Section
	{
		private Point _curveWorldPosition;
		private SectionDirection _direction;
		private int logicalPosition;

		/// <summary>
		/// Takes no rows itself; the CurveSpaceSection spawned in OnCreateSection gets the street
		/// width as its length.
		/// </summary>
		public override int Length
		{
			get { return 0; }
		}

		Curve _curve;

		public override void InitializeSection(Section prev)
		{
			base.InitializeSection(prev);
			

			// Uses the corner and direction stored by OnCreateSection and the previous section's
			// biome, so prev must already have a current curve.
			_curve = new Curve(_curveWorldPosition, LogicalStartPosition, _direction, SectionMap.ContinuousParameters.StreetWidth, prev.CurrentCurve.Biome);
			CurrentCurve = _curve;
			MapManager.Instance.CurveMap.AddCurve(_curve);
		}

		protected internal override void OnCreateSection()
		{
			var continuousParameters = SectionMap.ContinuousParameters;
			// Every curve flips the shared direction, so turns alternate; anything other than Left
			// becomes Left.
			if (continuousParameters.Direction == SectionDirection.Left)
			{
				continuousParameters.Direction = SectionDirection.Right;
			}
			else
			{
				continuousParameters.Direction = SectionDirection.Left;
			}
			_direction = continuousParameters.Direction;


			var customStreetWidth = continuousParameters.StreetWidth;
			// For width 8, a left turn puts the corner at local (-4, 3) and a right turn at (3, 4)
			// before conversion to world coordinates.
			if (continuousParameters.Direction == SectionDirection.Left)
			{
				_curveWorldPosition = GetWorldPosition(new Point(-customStreetWidth/2, customStreetWidth/2 - 1));
			}
			else
			{
				_curveWorldPosition = GetWorldPosition(new Point(customStreetWidth/2 - 1, customStreetWidth/2));
			}
			continuousParameters.WorldPosition = _curveWorldPosition;

			// Instantiates a fresh copy of the atlas CurveSpaceSection, sizes it to the street
			// width and spawns it as the next section.
			var space = Instantiate(SectionAtlas.GetCodeSectionByType<CurveSpaceSection>());
			space.SetWidth(customStreetWidth);
			SectionMapGenerator.SpawnNext(space);
			
			// The last curve position lies a street width past the current logical position, e.g.
			// 40 + 8 = 48.
			continuousParameters.LastCurvePosition = continuousParameters.LogicalPosition + customStreetWidth;
			continuousParameters.DistanceToNextCurve = CurveManager.GetDistanceToNextCurve();
		}

		protected override void FillGameplayLayout()
		{
			base.FillGameplayLayout();

			// One extra trigger on row 0 at x = StreetWidth/2 - 1; for width 8 that is x 3, which
			// PlaceTurnTrigger mirrors to -4 on left curves.
			PlaceTurnTrigger(StreetWidth / 2 - 1, 1, _curve, false);

			// Rows 1 to StreetWidth - 1 get triggers across the full width; only the last row
			// turns instantly. E.g. width 8 fills rows 1 to 7 over columns -4 to 3, and row 7 is
			// instant.
			for (int i = 1; i < StreetWidth; i++)
			{
				for (int j = -StreetWidth / 2; j < StreetWidth / 2; j++)
				{
					PlaceTurnTrigger(j, i + 1, _curve, i == StreetWidth - 1);
				}
			}
		}

		private void PlaceTurnTrigger(int x, int y, Curve curve, bool instantTurn)
		{
			Point position;
			if (_direction == SectionDirection.Left)
			{
				position = new Point(-x - 1, y - 1);
			}
			else
			{
				position = new Point(x, y - 1);
			}
			AddGameplayElement(position, new MapElementWalkable(), true, true);

			var worldPosition = GetWorldPosition(position);
			var mode = instantTurn ? CameraTurnTrigger.TurnTriggerMode.TurnInstantly : CameraTurnTrigger.TurnTriggerMode.TurnOnPlayerTurn;
			new CameraTurnTrigger(this, position, curve, mode);
		}

		/// <summary>
		/// Reports no street tiles.
		/// </summary>
		public override List<StreetTileInformation> GetStreetTiles()
		{
			return new List<StreetTileInformation>(0);
		}
	}

	/// <summary>
	/// Player trigger that turns the player onto its curve at most once, and does nothing while the
	/// camera already follows that curve.
	/// </summary>
	class CameraTurnTrigger : PlayerTrigger
	{
		private readonly Curve _curve;
		private readonly TurnTriggerMode _turnTriggerMode;
		private bool _wasFired;

	    /// <summary>
	    /// Static and shared by every trigger; OnPlayerTryLeave compares it with the curve's
	    /// direction.
	    /// </summary>
	    public static Vector2 CurrentPlayerJumpDirection { get; set; }

		public enum TurnTriggerMode
		{
			TurnOnPlayerTurn,
			TurnInstantly
		}

		public CameraTurnTrigger(ISectionPlacement sectionPlacement, Point position, Curve curve, TurnTriggerMode turnTriggerMode) : base(sectionPlacement, position)
		{
			_curve = curve;
			_turnTriggerMode = turnTriggerMode;
		}

		protected override void OnPlayerEnter()
		{
			if (CameraController.Instance.CurrentCurve == _curve)
			{
				return;
			}
			// Instant triggers fire on entry, once.
			if (_turnTriggerMode == TurnTriggerMode.TurnInstantly && !_wasFired)
			{
				DoTurn();
				_wasFired = true;
			}
		}

		protected override void OnPlayerTryLeave()
		{
			if (CameraController.Instance.CurrentCurve == _curve)
			{
				return;
			}
			if (_turnTriggerMode == TurnTriggerMode.TurnOnPlayerTurn)
			{
				// An up jump counts for a curve that is not right-directed and a right jump for a
				// right-directed one; && binds tighter than ||, so each pairing is tested as a
				// whole.
				if (CurrentPlayerJumpDirection == Vector2.up && !_curve.IsRightDirection || CurrentPlayerJumpDirection == Vector2.right && _curve.IsRightDirection)
				{
					if (!_wasFired)
					{
						// The turn runs in the camera's next fixed update, not inside this
						// callback.
						CameraController.Instance.DelayExecNextFixedUpdate(DoTurn);
						_wasFired = true;
					}
                }
			}
		}

		private void DoTurn()
		{
			Player.Instance.Turn(_curve);
		}
	}
}
