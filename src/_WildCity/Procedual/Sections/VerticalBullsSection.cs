/*
 * A vertical section whose only gameplay module is the serialized vertical-bulls module.
 */
using System.Collections.Generic;
using UnityEngine;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections {
	public class VerticalBullsSection : VerticalSectionBase {
		[SerializeField] private GMBullsVertical _bulls;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_bulls);
		}
	}
}
