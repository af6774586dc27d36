/*
 * A random-length section whose gameplay is the serialized blocker and sewer modules, returned
 * together by GetUsedModules.
 */
using System.Collections.Generic;
using _WildCity.Procedual.Sections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    public class BlockerSection : RandomLengthSection
    {
        [UnityEngine.SerializeField] private GMBlockers _blockers;
        [UnityEngine.SerializeField] private GMSewers _sewers;
        public override List<IGameplayModule> GetUsedModules()
        {
            return GameplayModulesToList(_blockers, _sewers);
        }
    }
}
