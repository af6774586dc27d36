/*
 * Car section that also reports a serialized elephant module, so its used modules are the
 * inherited cars module followed by the elephant.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Procedual;
using _WildCity.Procedual.Sections;
using _WildCity.Procedual.Sections.Gameplay;

public class HorizontalCarElephantSection : HorizontalCarSection
{
	[SerializeField]
	private GMCarElephant _elephant;

	public override List<IGameplayModule> GetUsedModules()
	{
		return GameplayModulesToList(_cars, _elephant);
	}
}
