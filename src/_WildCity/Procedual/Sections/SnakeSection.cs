/*
 * Random-length section whose only used module is a snake module, held in a field named _crabs.
 */
using System.Collections.Generic;
using AdvancedInspector;
using ProceduralToolkit;
using UnityEngine;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    public class SnakeSection : RandomLengthSection
    {
        [SerializeField]
        private GMSnake _crabs;

        public override List<IGameplayModule> GetUsedModules()
        {
            return GameplayModulesToList(_crabs);
        }
    }
}
