/*
 * CreateLevel builds a level as a coroutine, in a fixed order. First the seed, biome map and curve
 * map; then the section atlas and powerups; then the layouts and their registration with
 * MapManager. Section map generation and filling run as nested coroutines on CloudManager.
 * Afterwards the horizontal lane lists are sorted and the graphics layout is handed to
 * GraphicsManager. A shared stopwatch lets long loops yield through ShouldPauseGenerating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using _WildCity.Data;
using _WildCity.Map;
using _WildCity.PowerUp;
using AdvancedInspector;
using THUtils;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace _WildCity.Procedual
{
	[Serializable]
	public class ProcedualLevelParameters
	{
		public int Seed;
		public bool EmptyLevel = false;
		public SectionDirection StartDirection;
		public int LevelNumber;

		[Group("Curve Settings")]
		public bool LevelHasCurves = true;
	}

	/// <summary>
	/// Apply copies only the fields that have a value. Null fields leave the parameters unchanged.
	/// </summary>
	public class ProcedualLevelParametersOverride
	{
		public int? Seed;
		public int? StartWidth;
		public bool? EmptyLevel;
		public SectionDirection? StartDirection;
		public bool? LevelHasCurves;
		public int? LevelNumber;

		public void Apply(ProcedualLevelParameters parameters)
		{
			if (Seed.HasValue)
				parameters.Seed = Seed.Value;
			if (EmptyLevel.HasValue)
				parameters.EmptyLevel = EmptyLevel.Value;
			if (StartDirection.HasValue)
				parameters.StartDirection = StartDirection.Value;
			if (LevelHasCurves.HasValue)
				parameters.LevelHasCurves = LevelHasCurves.Value;
			if (LevelNumber.HasValue)
				parameters.LevelNumber = LevelNumber.Value;
		}
	}

	public static class LevelGenerator
	{
		static Stopwatch _stopwatch;
		public static readonly RangeInt TotalLevelWidth = new RangeInt(-10, 10);

		public static IEnumerator CreateLevel(ProcedualLevelParameters parameters, List<Section> debugSections = null, List<Section> debugSectionAtlas = null, bool debugSectionsFillWithRandom = false)
		{
			// Seeding first makes the biome map and later random draws repeat for the same seed.
			Random.seed = parameters.Seed;

			SetupStopwatch();

			TimingLogger logger = new TimingLogger("LevelGeneration");

			ScriptableSingleton<BiomeGenerator>.Instance.BuildMap(parameters);
			logger.LogTime("Create Biome Map");

			// The start width comes from the biome at logical position 0. The constructor also
			// sets CurveMap.Instance and the player's start rotation.
			CurveMap curveMap = new CurveMap(parameters.StartDirection, ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetForPosition(0).DefaultLevelWidth);
			logger.LogTime("Create Curve Map");

			SectionAtlas.Initialize(debugSectionAtlas, debugSections, debugSectionsFillWithRandom);

			Singleton<PowerupManager>.Instance.Initialize(DifficultyManager.LevelLength);
			// Yields one frame before the layouts are created.
			yield return null;
			GameplayLayout gameplayLayout = new GameplayLayout();
			GenericGraphicsLayout genericLayout = new GenericGraphicsLayout();
			SectionMap sectionMap = new SectionMap(parameters);
			Singleton<MapManager>.Instance.SetGameplayLayout(sectionMap, curveMap, gameplayLayout);
			SpecialVisuals.Initialize(genericLayout);
			ScriptableSingleton<StreetGraphicsManager>.Instance.Initialize();
			// The debug overload is used when either debug list has entries.
			if ((debugSections == null || debugSections.Count == 0) && (debugSectionAtlas == null || debugSectionAtlas.Count == 0))
				yield return Singleton<CloudManager>.Instance.StartCoroutine(SectionMapGenerator.Create(sectionMap, parameters));
			else
				yield return Singleton<CloudManager>.Instance.StartCoroutine(SectionMapGenerator.Create(sectionMap, parameters, debugSections, debugSectionAtlas, debugSectionsFillWithRandom));

			logger.LogTime("Created Section Map");
			// Filling needs the finished section map, so it waits for the generation coroutine.
			yield return Singleton<CloudManager>.Instance.StartCoroutine(sectionMap.Fill(gameplayLayout, genericLayout, parameters.Seed));
			logger.LogTime("FilledGameplayMap");
			logger.LogToConsole();
			sectionMap.HorizontalStreetLanes.Sort();
			sectionMap.HorizontalBlocked.Sort();
			Singleton<GraphicsManager>.Instance.SetGraphicsLayout(genericLayout);

			EndStopwatch();
		}

		private static void SetupStopwatch()
		{
			_stopwatch = new Stopwatch();
			_stopwatch.Start();
		}

		public static bool ShouldPauseGenerating()
		{
			// Returns true at most once per 50 ms, restarting the timer each time. It needs
			// SetupStopwatch to have run first.
			if (_stopwatch.ElapsedMilliseconds > 50)
			{
				_stopwatch.Reset();
				_stopwatch.Start();
				return true;
			}
			return false;


		}

		public static void EndStopwatch()
		{
			_stopwatch.Stop();
		}
	}
}
