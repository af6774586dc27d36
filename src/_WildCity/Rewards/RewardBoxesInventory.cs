/*
 * Keeps the player's reward box slots, the selected unlocking slot and a box waiting to auto-open,
 * and persists them as Base64-encoded JSON in a cloud variable. Instance loads lazily, replacing
 * unreadable or incomplete data with four empty slots. SelectBox starts a slot's unlock timer,
 * OpenBox shows a box's content and empties its slot, and ApplyBoxContent credits lives, coins and
 * cards after the display finishes. AddBoxToInventory, OpenBox and SelectBox save after changing
 * the slots.
 */
using System;
using System.Collections.Generic;
 using System.Linq;
using Google2u;
using THUtils;
using UnityEngine;
using AnimalType = _WildCity.Data.AnimalType;
using PowerupType = _WildCity.Data.PowerupType;

namespace _WildCity.Rewards
{
    [Serializable]
    public class RewardBoxesInventory
    {
        [SerializeField]
        public List<RewardBox> RewardBoxes;
        /// <summary>
        /// -1 means no slot is selected; otherwise it indexes RewardBoxes.
        /// </summary>
        [SerializeField]
        private int _selectedBoxIndex = -1;
        /// <summary>
        /// A box with no open time is kept here instead of in a slot.
        /// </summary>
        [SerializeField]
        public RewardBox AutoOpenRewardBoxInMenu;

        private static RewardBoxesInventory _instance;

        public RewardBoxesInventory(int capacity)
        {
            RewardBoxes = new List<RewardBox>(capacity);
            for (int i = 0; i < capacity; i++)
            {
                RewardBoxes.Add(RewardBox.Empty);
            }

            SelectedBoxIndex = -1;
        }

        public event Action BoxOpenedFromInventory;

        /// <summary>
        /// Grouping duplicates gives one credit call per type: three copies of one animal become a
        /// single AddAnimal with count 3. OpenBox runs this from the display callback, so crediting
        /// happens only after the content has been shown.
        /// </summary>
        private static void ApplyBoxContent(RewardBox box)
        {
            PlayerInventory.AddLifes(box.Lives, box.BoxType.ToString(), false);
            PlayerInventory.AddCoins(box.Coins, "Box", box.BoxType.ToString());
            foreach (var animal in box.Animals.GroupBy(a => a).Select(x => new { Type = x.Key, Count = x.Count() }))
            {
                PlayerInventory.AddAnimal(animal.Type, animal.Count, true);
            }

            foreach (var powerup in box.Powerups.GroupBy(a => a).Select(x => new { Type = x.Key, Count = x.Count() }))
            {
                PlayerInventory.AddPowerup(powerup.Type, powerup.Count);
            }

            // to make sure the tutorial updates
            TutorialManager.Instance.BoxOpened();
            CloudOnce.CloudVariables.AccountValue++;

            OnBoxContentApplied();
        }

        public static event Action BoxContentApplied;

        public int SelectedBoxIndex
        {
            get
            {
                return _selectedBoxIndex;
            }

            private set
            {
                _selectedBoxIndex = value;
            }
        }

        /// <summary>
        /// JsonUtility stores public and serialized fields only, so the static instance is not
        /// written. Nothing is saved while LevelReached is negative.
        /// </summary>
        public void Save()
        {
            if (CloudOnce.CloudVariables.LevelReached >= 0)
            {
                CloudOnce.CloudVariables.RewardBoxInventory = CloudOnce.Internal.Utils.CloudOnceUtils.ToBase64String(JsonUtility.ToJson(this));
                
                CloudOnce.CloudVariables.AccountValue++;
                Singleton<CloudManager>.Instance.Save();
            }
        }

        /// <summary>
        /// Zero or negative open time overwrites AutoOpenRewardBoxInMenu, replacing any box already
        /// waiting there; otherwise the box takes the first empty slot. When every slot is taken
        /// the box is not stored and nothing is saved.
        /// </summary>
        public void AddBoxToInventory(RewardBox newBox)
        {
            if (newBox.TotalOpenTime <= 0)
            {
                AutoOpenRewardBoxInMenu = newBox;
                Save();
                return;
            }
            for (int i = 0; i < RewardBoxes.Count; i++)
            {
                if (RewardBoxes[i].IsEmptyBox)
                {
                    RewardBoxes[i] = newBox;
                    Save();
                    return;
                }
            }
        }

        public void OpenBox(bool forceOpen, int slotId)
        {
            OpenBox(RewardBoxes[slotId], forceOpen, slotId, null);
        }

        /// <summary>
        /// Does nothing while time remains unless forceOpen is set. The slot is emptied and saved
        /// at once, while the content is credited only when the display invokes its callback.
        /// slotId -1 opens a box without touching any slot.
        /// </summary>
        public void OpenBox(RewardBox box, bool forceOpen = true, int slotId = -1, Action onFinishedOpening = null)
        {
            if (box.TimeRemaining > 0 && !forceOpen)
            {
                return;
            }

            box.CheckGenerateBoxContent();

            Singleton<RewardBoxOpenDisplay>.Instance.ShowContent(box, () =>
            {
                ApplyBoxContent(box);
                if (onFinishedOpening != null)
                {
                    onFinishedOpening();
                }
            });

            if (slotId >= 0)
            {
                RewardBoxes[slotId].IsEmptyBox = true;
                RewardBoxes[slotId].IsUnlocking = false;
                RewardBoxes[slotId].IsUnlocked = false;
                if (SelectedBoxIndex == slotId)
                {
                    SelectedBoxIndex = -1;
                }

                OnBoxOpenedFromInventory();
            }

            Save();
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("box:open:" + box.BoxType, 1f);
            TrackingHandler.TrackEvent("box", "open", "" + box.BoxType);
        }

        /// <summary>
        /// Ends the previous selection first: the old box is marked unlocked if its timer has run
        /// out and stops unlocking either way. The new box's timer starts now in UTC, and a
        /// notification is scheduled at local time plus its full open time. Passing -1 only clears
        /// the selection.
        /// </summary>
        public void SelectBox(int newBoxIndex)
        {
            if (SelectedBoxIndex >= 0 && SelectedBoxIndex < RewardBoxes.Count)
            {
                RewardBox currentBox = RewardBoxes[SelectedBoxIndex];
                if (currentBox.TimeRemaining <= 0)
                {
                    currentBox.IsUnlocked = true;
                }

                currentBox.IsUnlocking = false;
            }

            if (newBoxIndex >= 0)
            {
                RewardBox newBox = RewardBoxes[newBoxIndex];
                newBox.BeganOpening = DateTime.UtcNow;
                newBox.IsUnlocking = true;

                Singleton<LocalNotificationsManager>.Instance.NormalChestOpen(DateTime.Now.AddSeconds(newBox.TotalOpenTime));
                TutorialManager.Instance.CheckNotificationPopupStartUnlockingBox(newBox);
            }

            SelectedBoxIndex = newBoxIndex;
            Save();

        }

        /// <summary>
        /// Gets a value indicating whether the currently selected box is still unlocking.
        /// </summary>
        public bool IsUnlockInProgress
        {
            get
            {
                return SelectedBoxIndex >= 0 && RewardBoxes[SelectedBoxIndex].TimeRemaining > 0;
            }
        }

        /// <summary>
        /// Loads on first access and again whenever the slot list is missing.
        /// </summary>
        public static RewardBoxesInventory Instance
        {
            get
            {
                if (_instance == null || _instance.RewardBoxes == null)
                {
                    Load();
                }
                return _instance;
            }
        }

        public RewardBox CurrentBox
        {
            get
            {
                if (_selectedBoxIndex >= 0)
                {
                    return RewardBoxes[_selectedBoxIndex];
                }
                return null;
            }
        }

        public bool IsFull
        {
            get
            {
                return RewardBoxes.All(o => o != null && !o.IsEmptyBox);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return RewardBoxes.All(o => o == null || o.IsEmptyBox);

            }
        }

        /// <summary>
        /// A missing string, failed parse or any null slot discards the stored state and starts
        /// over with four empty slots.
        /// </summary>
        public static void Load()
        {
            if (!string.IsNullOrEmpty(CloudOnce.CloudVariables.RewardBoxInventory))
            {
                _instance = JsonUtility.FromJson<RewardBoxesInventory>(CloudOnce.Internal.Utils.CloudOnceUtils.FromBase64StringToString(CloudOnce.CloudVariables.RewardBoxInventory));
            }
            if (_instance == null || _instance.RewardBoxes == null || _instance.RewardBoxes.Any(s => s == null))
            {
                _instance = new RewardBoxesInventory(4);
            }
        }

        /// <summary>
        /// Charges 3 per minute remaining, rounded up: 150 seconds give 2.5 × 3 = 7.5, so 8.
        /// Tutorial boxes always cost 5.
        /// </summary>
        public int GetBuyOpenPrice(RewardBox box)
        {
            int cost = Mathf.CeilToInt((box.TimeRemaining / 60f) * 3) ;
            if (box.BoxType == GSBoxConfig.rowIds.Tutorial)
            {
                cost = 5;
            }

            return cost;
        }

        /// <summary>
        /// Copying the delegate to a local keeps an unsubscribe between the check and the call from
        /// making it null.
        /// </summary>
        private void OnBoxOpenedFromInventory()
        {
            Action handler = BoxOpenedFromInventory;
            if (handler != null)
            {
                handler();
            }
        }

        private static void OnBoxContentApplied()
        {
            Action handler = BoxContentApplied;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
