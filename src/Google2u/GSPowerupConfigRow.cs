/*
 * Powerup config row parsed from sheet text: a trimmed rarity, an integer minimum level, a float
 * list of durations per level and an integer list of level-up values. The lists are created first,
 * then filled from comma-separated cells; empty pieces are dropped, and any piece that fails to
 * parse is logged and skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSPowerupConfigRow : IGoogle2uRow
	{
		public string _Rarity;
		public int _MinLevelReached;
		public List<float> _DurationPerLevel;
		public List<int> _LevelupValue1;
		public GSPowerupConfigRow(string __ID, string __Rarity, string __MinLevelReached, string __DurationPerLevel, string __LevelupValue1)
		{
			_DurationPerLevel = new List<float>();
			_LevelupValue1 = new List<int>();
			_Rarity = __Rarity.Trim();
			{
				int result;
				if (int.TryParse(__MinLevelReached, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					_MinLevelReached = result;
				}
				else
				{
					Debug.LogError("Failed To Convert _MinLevelReached string: " + __MinLevelReached + " to int");
				}
			}
			{
				float result;
				string[] splitpath = __DurationPerLevel.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < splitpath.Length; ++i)
				{
					// Invariant culture fixes the decimal point, so "1.5, 2.25" gives [1.5, 2.25]
					// on any device locale; a comma can never act as a decimal separator here
					// because commas split the cell.
					if (float.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
					{
						_DurationPerLevel.Add(result);
					}
					else
					{
						Debug.LogError("Failed To Convert _DurationPerLevel string: " + splitpath[i] + " to float");
					}
				}
			}
			{
				int result;
				string[] splitpath = __LevelupValue1.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < splitpath.Length; ++i)
				{
					if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
					{
						_LevelupValue1.Add(result);
					}
					else
					{
						Debug.LogError("Failed To Convert _LevelupValue1 string: " + splitpath[i] + " to int");
					}
				}
			}
		}
	}
}
