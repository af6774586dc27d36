/*
 * Random-length section using two modules, timed sewers then plain blockers, in that order in the
 * list it returns from GetUsedModules.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class TimedSewerSection : RandomLengthSection
	{
		[SerializeField]
		private GMSewersTimed _timedSewers;
		[SerializeField]
		private GMBlockers _blockers;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_timedSewers, _blockers);
		}

	}
}
