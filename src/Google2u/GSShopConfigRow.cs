/*
 * Shop config row holding an integer amount parsed with invariant culture; text that fails to
 * parse is logged and leaves the amount at 0.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Google2u
{
	[Serializable]
	public class GSShopConfigRow : IGoogle2uRow
	{
		public int _Amount;
		public GSShopConfigRow(string __ID, string __Amount, string __Price)
		{
			int result;
			if (int.TryParse(__Amount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				_Amount = result;
			}
			else
			{
				Debug.LogError("Failed To Convert _Amount string: " + __Amount + " to int");
			}
		}
	}
}
