/*
 * Moving-platform water section that reports a timed turtles module on top of its base's modules;
 * module generation is left to the base.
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
	public class MixedWaterSection : MovingPlatformSectionBase
	{
		[SerializeField]
		private GMTurtlesTimed _timedTurtles;

		public override List<IGameplayModule> GetUsedModules()
		{
			// The turtles come after the inherited moving-platforms module.
			var list = base.GetUsedModules();
			list.Add(_timedTurtles);
			return list;
		}

		protected override void GenerateModules(ISectionPlacement sectionPlacement)
		{
			base.GenerateModules(sectionPlacement);
		}
	}
}
