/*
 * Random-length section whose used-module list holds only the serialized timed blockers module,
 * passed to the base helper.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class TimedBlockerSection : RandomLengthSection
	{
		[SerializeField]
		private GMBlockersTimed _timedBlockers;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_timedBlockers);
		}
	}
}
