/*
 * Stores the chosen graphics quality as an integer in PlayerPrefs and applies it through
 * QualitySettings. The enum value is used as the quality index, so Low is 0, Medium 1 and High 2.
 * Callers can check whether a level was ever stored.
 */
using UnityEngine;

namespace _WildCity {
	public static class QualityManager {
		private const string PlayerPrefsKey = "GraphicsQualityLevel";

		public static QualityLevel CurrentQualityLevel {
			get {
				// PlayerPrefs.GetInt returns 0 for an unset key, so this reads Low until a level
				// is stored.
				return (QualityLevel)PlayerPrefs.GetInt(PlayerPrefsKey);
			}
			set {
				// The value is persisted first and then applied immediately.
				PlayerPrefs.SetInt(PlayerPrefsKey, (int)value);
				ApplyQualityLevel(value);
			}
		}

		private static void ApplyQualityLevel(QualityLevel newQualityLevel) {
			QualitySettings.SetQualityLevel((int)newQualityLevel);
		}

		public static bool IsQualityDefined() {
			return PlayerPrefs.HasKey(PlayerPrefsKey);
		}

		public static void SaveQualitySettings() {
			// Writes back the current value. If no key exists yet, that value is 0, which is Low.
			PlayerPrefs.SetInt(PlayerPrefsKey, (int)CurrentQualityLevel);
		}

		public static QualityLevel[] GetPossibleQualityLevelsInDecreasingOrder() {
			return new QualityLevel[] {
				QualityLevel.High, QualityLevel.Medium, QualityLevel.Low
			};
		}

		public enum QualityLevel {
			Low, Medium, High
		}
	}
}
