/*
 * A random-length section with a straight player path whose only gameplay module is the serialized
 * aperoller module.
 */
using System.Collections.Generic;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;
using _WildCity.Procedual.Sections;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
	public class AperollerSection : RandomLengthSection
	{
		protected override bool StraightPlayerPath => true;

        [UnityEngine.SerializeField] private GMAperoller _aperollers;
		public override List<IGameplayModule> GetUsedModules()
		{
			return GameplayModulesToList(_aperollers);
		}

		/// <summary>
		/// Rejected in park biomes when the nearest curve is under 8 units away, e.g. distance 7
		/// fails; otherwise the base rules decide.
		/// </summary>
		public override bool IsCompatible(ContinuousParameters parameters)
        {
            if (parameters.DistanceToClosestCurve < 8 && THUtils.ScriptableSingleton<BiomeGenerator>.Instance.CurrentBiomeMap.GetForPosition(parameters.LogicalPosition).BiomeType == BiomeType.Park)
            {
                return false;
            }

            return base.IsCompatible(parameters);
        }
    }
}
