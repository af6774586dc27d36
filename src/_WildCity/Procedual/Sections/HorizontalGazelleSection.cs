/*
 * Random-length section whose only gameplay module is the serialized horizontal gazelles module.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class HorizontalGazelleSection : RandomLengthSection
	{
		[SerializeField]
		private GMGazellesHorizontal _gazelles;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_gazelles);
		}
	}
}
