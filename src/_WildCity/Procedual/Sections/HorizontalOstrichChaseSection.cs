/*
 * Random-length section whose used modules are just the serialized horizontal ostrich chase
 * module, passed to the base list helper.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class HorizontalOstrichChaseSection : RandomLengthSection
	{
		[SerializeField]
		private GMOstrichChaseHorizontal _ostriches;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_ostriches);
		}
	}
}
