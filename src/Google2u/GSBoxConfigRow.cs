/*
 * Box config row built from one sheet row of strings: nine integer columns are each parsed with
 * invariant culture into their own field, and the name key and forced rarity are trimmed. Each
 * parse is independent, so one bad cell logs an error and leaves only that field at 0 while the
 * others still fill. No check relates the min and max pairs; values are kept exactly as parsed.
 */
using System;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSBoxConfigRow : IGoogle2uRow
	{
		public int _OpenTimeSeconds;
		public int _CoinsMin;
		public int _CoinsMax;
		public int _LifesMin;
		public int _LifesMax;
		public int _ItemAmount;
		public int _ItemTotalCount;
		public int _MaxNewItems;
		public int _MaxNewItemsMin;
		public string _NameKey;
		public string _ForceRarity;
		public GSBoxConfigRow (string __ID, string __OpenTimeSeconds, string __CoinsMin, string __CoinsMax, string __LifesMin, string __LifesMax, string __ItemAmount, string __ItemTotalCount, string __MaxNewItems, string __MaxNewItemsMin, string __NameKey, string __ForceRarity)
		{
			// Every parse reuses this one result variable, but it is copied into a field only
			// after a successful TryParse, so a failure never carries over an earlier value.
			int result;
			// NumberStyles.Any with InvariantCulture reads "3,600" as 3600 and ignores surrounding
			// whitespace, whatever the device locale.
			if (int.TryParse (__OpenTimeSeconds, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_OpenTimeSeconds = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _OpenTimeSeconds string: " + __OpenTimeSeconds + " to int");
			}
			if (int.TryParse (__CoinsMin, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_CoinsMin = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _CoinsMin string: " + __CoinsMin + " to int");
			}
			if (int.TryParse (__CoinsMax, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_CoinsMax = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _CoinsMax string: " + __CoinsMax + " to int");
			}
			if (int.TryParse (__LifesMin, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_LifesMin = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _LifesMin string: " + __LifesMin + " to int");
			}
			if (int.TryParse (__LifesMax, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_LifesMax = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _LifesMax string: " + __LifesMax + " to int");
			}
			if (int.TryParse (__ItemAmount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_ItemAmount = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _ItemAmount string: " + __ItemAmount + " to int");
			}
			if (int.TryParse (__ItemTotalCount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_ItemTotalCount = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _ItemTotalCount string: " + __ItemTotalCount + " to int");
			}
			if (int.TryParse (__MaxNewItems, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_MaxNewItems = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _MaxNewItems string: " + __MaxNewItems + " to int");
			}
			if (int.TryParse (__MaxNewItemsMin, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_MaxNewItemsMin = result;
			}
			else
			{
				UnityEngine.Debug.LogError ("Failed To Convert _MaxNewItemsMin string: " + __MaxNewItemsMin + " to int");
			}
			// Both string columns are trimmed, so a null cell throws here after all integer fields
			// are already set.
			_NameKey = __NameKey.Trim ();
			_ForceRarity = __ForceRarity.Trim ();
		}
	}
}
