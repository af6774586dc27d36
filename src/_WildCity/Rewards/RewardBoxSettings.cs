/*
 * Maps each reward box type to a sprite through a serialized dictionary on a singleton settings
 * asset, falling back to the first stored sprite for unmapped types.
 */
using System.Linq;
using AdvancedInspector;
using _WildCity.Data;
using THUtils;
using UnityEngine;

namespace _WildCity.Rewards
{
    public class RewardBoxSettings : ScriptableSingleton<RewardBoxSettings>
    {
        [Inspect]
        [SerializeField]
        private RewadBoxSpriteDictionary _rewardBoxSprites = new RewadBoxSpriteDictionary();

        /// <summary>
        /// Returns the relevant sprite for the type of reward box.
        /// </summary>
        public Sprite GetRewardBoxSprite(Google2u.GSBoxConfig.rowIds type)
        {
            // With no entries at all, FirstOrDefault returns null.
            if (_rewardBoxSprites.ContainsKey(type))
            {
                return _rewardBoxSprites[type];
            }
            return _rewardBoxSprites.Values.FirstOrDefault();
        }

        [System.Serializable]
        private class RewadBoxSpriteDictionary : UDictionary<Google2u.GSBoxConfig.rowIds, Sprite> { }
    }
}
