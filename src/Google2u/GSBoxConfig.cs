/*
 * Holds a fixed table of box configuration rows and returns one row by enum id or by name. The
 * private constructor fills Rows once, and the nested holder class creates the single instance, so
 * every caller shares the same list. Lookups turn the id into a list index. That works only
 * because Rows is filled in exactly the enum's order. The name-based lookups log an error and
 * return null when a name cannot be parsed.
 */
using System;
using System.Collections.Generic;

namespace Google2u
{
	public sealed class GSBoxConfig : IGoogle2uDB
	{

		public static GSBoxConfig Instance { get { return NestedGSBoxConfig.instance; } }

		/// <summary>
		/// Each member's numeric value is the index of its row in Rows. Adding or reordering
		/// members therefore needs the same change in the constructor and in rowNames.
		/// </summary>
		public enum rowIds
		{
			Tutorial,
			Small,
			Normal,
			Big,
			Giant,
			Ultra,
			Diamond,
			Free,
			Slotmachine_1,
			Slotmachine_2,
			Slotmachine_3,
			Slotmachine_4,
			Slotmachine_5,
			FriendReward1,
			FriendReward2,
			FriendReward3,
			FreeAd1,
			FreeAd2,
		}

		/// <summary>
		/// Kept in the same order as rowIds, so rowNames[i] names the row at Rows[i].
		/// </summary>
		public string[] rowNames = { "Tutorial","Small","Normal","Big","Giant","Ultra","Diamond","Free","Slotmachine_1","Slotmachine_2","Slotmachine_3","Slotmachine_4","Slotmachine_5","FriendReward1","FriendReward2","FriendReward3","FreeAd1","FreeAd2" };
		public List<GSBoxConfigRow> Rows = new List<GSBoxConfigRow>();

		/// <summary>
		/// Private, so rows are built only by the nested holder's field initializer. Every row
		/// passes its values as strings, and each row's first argument repeats its enum name.
		/// </summary>
		GSBoxConfig ()
		{
			Rows.Add (new GSBoxConfigRow ("Tutorial", "0", "0", "0", "0", "0", "0", "0", "0", "0", "Menu.Label.Chest.Tutorial", "Normal"));
			Rows.Add (new GSBoxConfigRow ("Small", "10800", "100", "200", "-2", "1", "2", "3", "-4", "1", "Menu.Label.Chest.Small", "Normal"));
			Rows.Add (new GSBoxConfigRow ("Normal", "21600", "200", "300", "0", "1", "3", "8", "-3", "1", "Menu.Label.Chest.Normal", "Normal"));
			Rows.Add (new GSBoxConfigRow ("Big", "43200", "300", "400", "1", "1", "4", "35", "-2", "1", "Menu.Label.Chest.Big", "Rare"));
			Rows.Add (new GSBoxConfigRow ("Giant", "64800", "800", "1200", "5", "5", "7", "150", "2", "2", "Menu.Label.Chest.Giant", "Epic"));
			Rows.Add (new GSBoxConfigRow ("Ultra", "0", "1700", "2300", "10", "10", "14", "750", "3", "3", "Menu.Label.Chest.Ultra", "Legendary"));
			Rows.Add (new GSBoxConfigRow ("Diamond", "0", "100", "200", "-2", "1", "2", "5", "-4", "1", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("Free", "0", "50", "100", "-8", "1", "1", "1", "-6", "1", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("Slotmachine_1", "0", "5", "5", "0", "0", "0", "0", "0", "0", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("Slotmachine_2", "0", "100", "100", "0", "0", "0", "0", "0", "0", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("Slotmachine_3", "0", "250", "250", "0", "0", "0", "0", "0", "0", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("Slotmachine_4", "0", "1000", "1000", "0", "0", "0", "0", "0", "0", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("Slotmachine_5", "0", "100000", "100000", "0", "0", "0", "0", "0", "0", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("FriendReward1", "0", "400", "600", "0", "0", "0", "0", "0", "1", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("FriendReward2", "0", "50", "150", "1", "1", "0", "0", "0", "1", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("FriendReward3", "0", "50", "150", "0", "0", "1", "3", "0", "1", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("FreeAd1", "0", "50", "150", "0", "0", "0", "0", "0", "0", string.Empty, "Normal"));
			Rows.Add (new GSBoxConfigRow ("FreeAd2", "0", "0", "0", "0", "0", "1", "1", "-6", "1", string.Empty, "Normal"));
		}

		/// <summary>
		/// Enum.Parse maps a name to its index, so "Giant" becomes 4 and returns Rows[4]. It also
		/// accepts numeric strings such as "3". A null or unknown name makes Enum.Parse throw
		/// ArgumentException or a subclass, which is caught and logged, and the method returns
		/// null.
		/// </summary>
		public IGoogle2uRow GetGenRow (string in_RowString)
		{
			IGoogle2uRow row = null;
			try {
				row = Rows [(int)Enum.Parse (typeof(rowIds), in_RowString)];
			} catch (ArgumentException) {
				UnityEngine.Debug.LogError (in_RowString + " is not a member of the rowIds enumeration.");
			}
			return row;
		}

		/// <summary>
		/// Casts the id straight to an index without parsing.
		/// </summary>
		public IGoogle2uRow GetGenRow (rowIds in_RowID)
		{
			IGoogle2uRow row = null;
			try {
				row = Rows [(int)in_RowID];
			} catch (KeyNotFoundException e) {
				UnityEngine.Debug.LogError (in_RowID + " not found: " + e.Message);
			}
			return row;
		}

		/// <summary>
		/// Same lookup as the rowIds GetGenRow overload, but typed as GSBoxConfigRow so callers
		/// reach row fields without casting.
		/// </summary>
		public GSBoxConfigRow GetRow (rowIds in_RowID)
		{
			GSBoxConfigRow row = null;
			try {
				row = Rows [(int)in_RowID];
			} catch (KeyNotFoundException e) {
				UnityEngine.Debug.LogError (in_RowID + " not found: " + e.Message);
			}
			return row;
		}

		/// <summary>
		/// Typed counterpart of the string GetGenRow, with the same parsing.
		/// </summary>
		public GSBoxConfigRow GetRow (string in_RowString)
		{
			GSBoxConfigRow row = null;
			try {
				row = Rows [(int)Enum.Parse (typeof(rowIds), in_RowString)];
			} catch (ArgumentException) {
				UnityEngine.Debug.LogError (in_RowString + " is not a member of the rowIds enumeration.");
			}
			return row;
		}

		/// <summary>
		/// Holds the shared instance. The runtime initializes its static field once, before first
		/// use.
		/// </summary>
		class NestedGSBoxConfig
		{
			internal static readonly GSBoxConfig instance = new GSBoxConfig ();
		}
	}

}
