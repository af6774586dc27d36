/*
 * Adds a ChillSection to the level at random intervals. The interval is drawn between the easy and
 * hard distances in the difficulty settings. A chill section is only added when more than 15
 * logical units remain before the level end.
 */
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using THUtils;
using UnityEngine;

public static class ChillSectionManager
{
	static int _nextChillSectionPosition;

	public static void Initialize()
	{
		// Initialize must run before CheckChillSection, because the scheduled position stays 0
		// until it is set here.
		_nextChillSectionPosition = GetChillSectionDistance();
	}

	public static void CheckChillSection(Section lastSection)
	{
		if (_nextChillSectionPosition < SectionMap.ContinuousParameters.LogicalPosition && SectionMap.ContinuousParameters.DistanceToLevelEnd > 15)
		{
			// If the last section is vertical or follows a curve, no chill section is added at
			// this slot. The schedule still moves forward below, so the skipped section is not
			// retried later.
			if (!(lastSection is VerticalSectionBase || lastSection is AfterCurveSection))
			{
				ChillSection chillSection = Object.Instantiate(SectionAtlas.GetCodeSectionByType<ChillSection>());
				SectionMapGenerator.SpawnNext(chillSection);
			}
			// The next slot is measured from the current position, not from the old target, so a
			// late check does not pull the next chill section closer.
			_nextChillSectionPosition = SectionMap.ContinuousParameters.LogicalPosition + GetChillSectionDistance();
		}
	}

	static int GetChillSectionDistance()
	{
		return DifficultyManager.GetRandom(ScriptableSingleton<DifficultySettings>.Instance.EasyChillSectionDistance, ScriptableSingleton<DifficultySettings>.Instance.HardChillSectionDistance);
	}
}
