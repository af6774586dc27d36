/*
 * Random-length section reporting a single horizontal horde module, kept protected so derived
 * sections can reach it.
 */
using AdvancedInspector;
using System.Collections.Generic;
using UnityEngine;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class HorizontalHordeSection : RandomLengthSection
	{
		[SerializeField]
		protected GMHorizontalHorde _horde;

		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_horde);
		}
	}
}
