/*
 * An after-curve section whose gameplay combines six serialized module configurations: vertical
 * street and sidewalk enemies, sidewalk blockers, crabs, and two separately tuned horizontal
 * gazelle modules, all returned by GetUsedModules.
 */
using System.Collections.Generic;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.Sections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    public class AfterCurveCars : AfterCurveSection
    {
        [UnityEngine.SerializeField] private GMVerticalEnemiesAfterCurve _cars;
        [UnityEngine.SerializeField] private GMVerticalSidewalkEnemiesAfterCurve _monkeys;
        [UnityEngine.SerializeField] private GMSidewalkBlockers _sidewalkBlockers;
        [UnityEngine.SerializeField] private GMCrabs _crabs;
        [UnityEngine.SerializeField] private GMGazellesHorizontal _zebras;
        /// <summary>
        /// Same module type as _zebras; the separate field holds its own settings.
        /// </summary>
        [UnityEngine.SerializeField] private GMGazellesHorizontal _elephant;

        public override List<IGameplayModule> GetUsedModules()
        {
            return GameplayModulesToList(_cars, _monkeys, _sidewalkBlockers, _crabs, _zebras, _elephant);
        }
    }
}
