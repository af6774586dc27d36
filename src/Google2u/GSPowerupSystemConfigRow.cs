/*
 * Powerup system config row holding one integer list parsed from a comma-separated cell; empty
 * pieces are dropped, each piece is trimmed, and an unparsable piece is logged and skipped, so "1,
 * x, 3" gives [1, 3].
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSPowerupSystemConfigRow : IGoogle2uRow
	{
		public List<int> _PerLevel;
		public GSPowerupSystemConfigRow(string __ID, string __PerLevel)
		{
			_PerLevel = new List<int>();
			int result;
			string[] splitpath = __PerLevel.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < splitpath.Length; ++i)
			{
				if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					_PerLevel.Add(result);
				}
				else
				{
					Debug.LogError("Failed To Convert _PerLevel string: " + splitpath[i] + " to int");
				}
			}
		}
	}
}
