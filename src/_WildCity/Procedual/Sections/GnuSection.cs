/*
 * Vertical section whose used modules are its four serialized modules, blockers, vertical bulls,
 * crabs and sewers, in that order, passed to the base list helper.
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
	public class GnuSection : VerticalSectionBase
	{
		[SerializeField]
		private GMBlockers _blockers;
		[SerializeField]
		private GMBullsVertical _bulls;
		[SerializeField]
		private GMCrabs _crabs;
		[SerializeField]
		private GMSewers _sewers;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_blockers, _bulls, _crabs, _sewers);
		}
	}
}
