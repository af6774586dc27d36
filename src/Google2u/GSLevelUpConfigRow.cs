/*
 * Level-up config row holding two integer lists parsed from comma-separated cells: cards required
 * and cost. Each list is parsed on its own, so their lengths may differ.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSLevelUpConfigRow : IGoogle2uRow
	{
		public List<int> _CardsRequired;
		public List<int> _Cost;
		public GSLevelUpConfigRow(string __ID, string __CardsRequired, string __Cost)
		{
			_CardsRequired = new List<int>();
			_Cost = new List<int>();
			{
				int result;
				// Empty pieces are dropped and each piece is trimmed, so "10, 20,,40" yields [10,
				// 20, 40]; an unparsable piece is logged and skipped, shifting every later value
				// down one index.
				string[] splitpath = __CardsRequired.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < splitpath.Length; ++i)
				{
					if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
					{
						_CardsRequired.Add(result);
					}
					else
					{
						Debug.LogError("Failed To Convert _CardsRequired string: " + splitpath[i] + " to int");
					}
				}
			}
			{
				int result;
				string[] splitpath = __Cost.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < splitpath.Length; ++i)
				{
					if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
					{
						_Cost.Add(result);
					}
					else
					{
						Debug.LogError("Failed To Convert _Cost string: " + splitpath[i] + " to int");
					}
				}
			}
		}
	}
}
