/*
 * Turns a successful store purchase into inventory changes. On wake the live singleton subscribes
 * to the purchase event. Each product id is parsed as a shop config row, and that row's amount is
 * granted either as coins or as lives depending on which group of rows it belongs to. When the
 * continue menu exists and is active, it is told which kind was bought. OnDestroy unsubscribes for
 * every instance, and removing a handler that was never added does nothing.
 */
using Google2u;
using System;
using THUtils;
using UnityEngine;

namespace SIS
{
    public class IAPListener : Singleton<IAPListener>
    {
        [SerializeField] private Animator _lifesGainAnimator;

        protected override void Awake()
        {
            base.Awake();
            // Only the instance that Instance points to subscribes; a second subscriber would
            // grant each purchase twice.
            if (Instance == this)
            {
                IAPManager.purchaseSucceededEvent += HandleSuccessfulPurchase;
            }
        }

        protected override void OnDestroy()
        {
            IAPManager.purchaseSucceededEvent -= HandleSuccessfulPurchase;
            base.OnDestroy();
        }

        private void HandleSuccessfulPurchase(string id)
        {
            GSShopConfig.rowIds row;
            // Product ids that name no row are ignored. The match is on the enum name, so the id
            // must spell a row exactly.
            if (!Enum.TryParse(id, out row))
            {
                return;
            }
            // The amount is read before the switch, so a row that parses but belongs to neither
            // group below is looked up and then grants nothing.
            int amount = GSShopConfig.Instance.GetRow(row)._Amount;
            switch (row)
            {
                case GSShopConfig.rowIds.coinpack_small:
                case GSShopConfig.rowIds.coinpack_medium:
                case GSShopConfig.rowIds.coinpack_huge:
                case GSShopConfig.rowIds.coinpack_mega:
                case GSShopConfig.rowIds.coinpack_supermega:
                case GSShopConfig.rowIds.coinpack_extreme:
                    PlayerInventory.AddCoins(amount, "Shop", id);
                    if (IsContinueMenuOpen())
                    {
                        ContinueMenu.Instance.CoinsBought();
                    }
                    break;
                case GSShopConfig.rowIds.miniLifePack:
                case GSShopConfig.rowIds.verySmallLifePack:
                case GSShopConfig.rowIds.smallLifePack:
                case GSShopConfig.rowIds.mediumLifePack:
                case GSShopConfig.rowIds.hugeLifePack:
                    PlayerInventory.UpdateCoins();
                    PlayerInventory.AddLifes(amount, id);
                    if (IsContinueMenuOpen())
                    {
                        ContinueMenu.Instance.LifesBought();
                    }
                    break;
            }
        }

        private static bool IsContinueMenuOpen()
        {
            // The menu can exist while hidden; only an active menu gets the purchase callback.
            return ContinueMenu.Instance != null && ContinueMenu.Instance.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Fires the "play" trigger on the lives-gain animator when one is assigned; nothing in
        /// this handler calls it.
        /// </summary>
        public void PlayLifesGainAnimFree()
        {
            if (_lifesGainAnimator != null)
            {
                _lifesGainAnimator.SetTrigger("play");
            }
        }
    }
}
