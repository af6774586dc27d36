/*
 * Horizontal enemy module that draws a trail across the whole level width on each spawn row. On
 * curves wider than 4, it also puts a sign one tile inside the street edge at the spawn point with
 * the lowest Y. The sign is placed after base.Generate, using the inherited _spawnPoints.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using System.Collections.Generic;
	using _WildCity.Enemies;
	using _WildCity.Enemies.Spawn;
	using _WildCity.Map;
	using ProceduralToolkit;
	using UnityEngine;

	[System.Serializable]
	public class GMGazellesHorizontal : GMHorizontalEnemies
	{
		[SerializeField]
		private VaryingLengthMesh _trailMesh;

		[SerializeField]
		private Mesh _signMesh;

		private int _leftX;
		private int _rightX;
		
		private List<int> _trailYs = new List<int>();

		public virtual void Init(List<Point> streetTiles, int distanceToLastCurve, int streetwidth = 0)
		{
			base.Init(streetTiles, distanceToLastCurve, streetwidth);

			// With street width 6 this gives -3 and 2.
			_leftX = -streetwidth / 2;
			_rightX = streetwidth / 2 - 1;
		}

		protected override void AddSpawn(Point point, SpawnFrom spawnFrom, ISectionPlacement sectionPlacement, ISpawner spawner)
		{
			_trailYs.Add(point.Y);
			
			List<Point> line = Section.GetLine(point);
			if (_trailMesh != null)
			{
				// The trail starts at the first point Section.GetLine returns for the spawn point,
				// and its length is the level's total width range.
				sectionPlacement.AddGraphicsElement(line[0], _trailMesh.GetMesh(LevelGenerator.TotalLevelWidth.max - LevelGenerator.TotalLevelWidth.min), Direction.D180);
			}


		}

		public override void Generate(ISectionPlacement sectionPlacement)
		{
			base.Generate(sectionPlacement);

			if (sectionPlacement.CurrentCurve.Width > 4)
			{
				PlaceSign(sectionPlacement);
			}
		}

		private void PlaceSign(ISectionPlacement sectionPlacement)
		{
			if (_spawnPoints.Count == 0)
			{
				return;
			}

			// The point with the smallest Y is chosen, and on ties the first one found is kept.
			Point closestPoint = _spawnPoints[0];
			for (int i = 0; i < _spawnPoints.Count; i++)
			{
				if (_spawnPoints[i].Y < closestPoint.Y)
				{
					closestPoint = _spawnPoints[i];
				}
			}

			Point placePoint;
			// The sign goes one tile inside the edge on the spawn side, so with street width 6 it
			// sits at X 2 on the right or -2 on the left.
			if (closestPoint.X > 0)
			{
				placePoint = new Point(_streetLayout.StreetWidth / 2 - 1, closestPoint.Y);
			}
			else
			{
				placePoint = new Point(-_streetLayout.StreetWidth / 2 + 1, closestPoint.Y);
			}

			sectionPlacement.AddGraphicsElement(placePoint, _signMesh, Direction.D0);

		}
	}
}
