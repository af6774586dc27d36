/*
 * Random-length section that uses a single crab module and fixes its length when created, from the
 * biome's default level width.
 */
using System.Collections.Generic;
using AdvancedInspector;
using ProceduralToolkit;
using UnityEngine;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    public class CrabSection : RandomLengthSection
    {
        [SerializeField]
        private GMCrabs _crabs;

        public override List<IGameplayModule> GetUsedModules()
        {
            return GameplayModulesToList(_crabs);
        }

        protected internal override void OnCreateSection()
        {
	        // Narrow biomes get a single row, e.g. a default width of 3 gives length 1; otherwise
	        // a difficulty-based pick between the easy and hard lengths.
	        if (CurrentCurve.Biome.DefaultLevelWidth < 4)
		    {
				_length = 1;
			}
			else
			{
				_length = DifficultyManager.GetRandom(LengthEasy, LengthHard);
			}
            
        }
    }
}
