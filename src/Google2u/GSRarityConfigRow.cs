/*
 * Rarity config row parsed from sheet text: the rarity name is trimmed, the probability is parsed
 * as an invariant-culture float and the start powerup amount as an integer.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSRarityConfigRow : IGoogle2uRow
	{
		public string _Rarerity;
		public float _Probability;
		public int _AnimalStartPowerupAmount;
		public GSRarityConfigRow(string __ID, string __Rarerity, string __Probability, string __AnimalStartPowerupAmount)
		{
			_Rarerity = __Rarerity.Trim();
			{
				float result;
				// No range is enforced, so any parsed float such as 1.5 is stored; a failure
				// leaves 0 and logs.
				if (float.TryParse(__Probability, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					_Probability = result;
				}
				else
				{
					Debug.LogError("Failed To Convert _Probability string: " + __Probability + " to float");
				}
			}
			{
				int result;
				if (int.TryParse(__AnimalStartPowerupAmount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					_AnimalStartPowerupAmount = result;
				}
				else
				{
					Debug.LogError("Failed To Convert _AnimalStartPowerupAmount string: " + __AnimalStartPowerupAmount + " to int");
				}
			}
		}
	}
}
