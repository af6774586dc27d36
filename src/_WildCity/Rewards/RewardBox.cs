/*
 * Holds one inventory slot's reward box: its type, its contents and its unlock timer, in a form
 * Unity can serialize. The unlock timer is driven by IsUnlocking, IsUnlocked, TotalOpenTime and
 * the stored start time, which together give TimeRemaining. Contents can be rolled later, on the
 * first CheckGenerateBoxContent call, when GenerateItemsOnOpen is set. The static helpers turn a
 * GSBoxConfig row into display strings for the possible contents.
 */
using System;
using System.Collections.Generic;
using _WildCity.Data;
using THUtils;
using UnityEngine;

namespace _WildCity.Rewards
{
	[Serializable]
	public class RewardBox
	{
		public bool IsEmptyBox = true;
		public string NameKey;
		public float TotalOpenTime;
		public int Level;
		public int Coins;
		public int Lives;
		public List<PowerupType> Powerups;
		public List<AnimalType> Animals;
		public bool IsUnlocking;
		public bool IsUnlocked;
		public bool IsTimeOverridden;
		public bool New = true;
		public bool ObeyLevelRestrictions = true;
		public bool GenerateItemsOnOpen;

		/// <summary>
		/// The start time is kept as DateTime.ToBinary ticks because Unity serialization cannot
		/// store a DateTime field.
		/// </summary>
		[SerializeField]
		private long _beganOpeningTicks;

		public Google2u.GSBoxConfig.rowIds BoxType;

		public DateTime BeganOpening
		{
			get { return DateTime.FromBinary(_beganOpeningTicks); }
			set { _beganOpeningTicks = value.ToBinary(); }
		}

		public float TimeRemaining
		{
			get
			{
				if (IsUnlocked)
				{
					return 0;
				}
				if (!IsUnlocking)
				{
					return float.MaxValue;
				}
				// Elapsed time is measured against DateTime.UtcNow and can exceed TotalOpenTime,
				// giving a negative value. Example: TotalOpenTime 3600 with opening begun 600 s
				// ago gives 3000.
				return TotalOpenTime - (float)(DateTime.UtcNow.Subtract(BeganOpening)).TotalSeconds;
			}
		}

		public void CheckGenerateBoxContent()
		{
			if (GenerateItemsOnOpen)
			{
				// The flag is cleared first, so contents are rolled at most once for each box.
				GenerateItemsOnOpen = false;
				List<AnimalType> animalTypeList;
				List<PowerupType> powerupTypeList;

				var gsBoxConfigRow = Google2u.GSBoxConfig.Instance.GetRow(BoxType);
				// Enum.Parse throws if the row's _ForceRarity text is not a Rareness name.
				var forcedRarity = (Rareness) Enum.Parse(typeof(Rareness), gsBoxConfigRow._ForceRarity);
				var maxNewItems = Mathf.Max(UnityEngine.Random.Range(gsBoxConfigRow._MaxNewItems, gsBoxConfigRow._MaxNewItemsMin), 0);
				RewardBoxFactory.CalulateRandomItems(gsBoxConfigRow._ItemAmount, gsBoxConfigRow._ItemTotalCount, forcedRarity, maxNewItems, ObeyLevelRestrictions, out powerupTypeList, out animalTypeList);

				Animals = animalTypeList;
				Powerups = powerupTypeList;

				if (Animals.Count == 0 && Powerups.Count == 0 && Lives == 0 && Coins == 0)
				{
					// An otherwise empty roll falls back to between 10 and 50 coins, because the
					// integer Random.Range excludes its upper bound.
					Coins = UnityEngine.Random.Range(10, 51);
				}
			}
		}

		public static RewardBox Empty
		{
			// Each read builds a new instance, so empty slots never share one object.
			get { return new RewardBox(); }
		}

		public class PossibleContent
		{
			public string Coins = "0";
			public string Lifes = "0";
			public string Items = "0";
			public string Rarity = String.Empty;
		}

		public PossibleContent GetPossibleContent()
		{
			return GetPossibleContent(BoxType);
		}

		public static PossibleContent GetPossibleContent(Google2u.GSBoxConfig.rowIds boxType)
		{
			// The default box type yields all "0" counts and an empty rarity, with no config
			// lookup.
			if (boxType == default(Google2u.GSBoxConfig.rowIds))
			{
				return new PossibleContent();	
			}
			var row = Google2u.GSBoxConfig.Instance.GetRow(boxType);
			
			// Ranges are shown only when min and max differ. Example: coins 100 and 250 give
			// "100-250", and equal values give "100". Only the lower life bound is clamped at 0.
			return new PossibleContent
			{
				Coins = row._CoinsMin.ToStringWithThousandSeperator() + (row._CoinsMin != row._CoinsMax ? "-" + row._CoinsMax.ToStringWithThousandSeperator() : String.Empty),
				Lifes = Mathf.Max(row._LifesMin, 0) + (row._LifesMin != row._LifesMax ? "-" + row._LifesMax : String.Empty),
				Items = row._ItemTotalCount.ToString(),
				Rarity = row._ForceRarity
			};
		}

		#region Object
		public override string ToString()
		{
			if (IsEmptyBox)
			{
				return "Empty";
			}
			return string.Format("TotalOpenTime: {0}, Level: {1}, Coins: {2}, Lives: {3}, Powerups: {4}, Animals: {5}, BeganOpening: {6}", TotalOpenTime, Level, Coins, Lives, Powerups, Animals, BeganOpening);
		}
		#endregion
	}
}
