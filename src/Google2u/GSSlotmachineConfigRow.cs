/*
 * Slot machine config row holding a float list parsed from a comma-separated cell with invariant
 * culture, so "0.5,0.3,0.2" gives three values in cell order. Empty pieces are dropped and
 * unparsable ones are logged and skipped; no sum or range check is made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSSlotmachineConfigRow : IGoogle2uRow
	{
		public List<float> _Probabilities;
		public GSSlotmachineConfigRow(string __ID, string __Probabilities)
		{
			_Probabilities = new List<float>();
			float result;
			string[] splitpath = __Probabilities.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < splitpath.Length; ++i)
			{
				if (float.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					_Probabilities.Add(result);
				}
				else
				{
					Debug.LogError("Failed To Convert _Probabilities string: " + splitpath[i] + " to float");
				}
			}
		}
	}
}
