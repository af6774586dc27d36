/*
 * Popup that offers two ways to restore the selected animal's stamina. A finished ad scales the
 * recomputed stamina by 0.25. Spending one life scales it by 0.5. With no lives left, the popup
 * closes and the shop opens at its lives section. A coroutine started on enable keeps the ad
 * button's interactable state in step with ad availability.
 */
using System;
using System.Collections;
using _WildCity.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class AnimalSleepingPopup : THUtils.Singleton<AnimalSleepingPopup>
{
    public RectTransform Panel;
    public Button FreeRefreshButton;
    public Button FullRefreshButton;
    public NonDrawingGraphic Background;

    public Image AnimalIcon;

    public bool IsShown()
    {
        return Panel.gameObject.activeInHierarchy;
    }

    public void OnEnable()
    {
        StartCoroutine(RunUpdate());
    }

    private IEnumerator RunUpdate()
    {
        // Polls once a second. Unity stops this loop when the object is disabled, and OnEnable
        // starts a fresh one.
        while (true)
        {
            FreeRefreshButton.interactable = FreeLifeButton.IsAdReady();
            yield return new WaitForSeconds(1f);
        }
    }

    public void Close()
    {
        Panel.gameObject.SetActive(false);
        // Turning off raycasts on the background lets clicks reach what lies behind the closed
        // popup.
        Background.raycastTarget = false;
    }

    public void Show()
    {
        Panel.gameObject.SetActive(true);
        Background.raycastTarget = true;
        AnimalIcon.sprite = AnimalPrefabSettings.Instance.GetMenuSprite(PlayerInventory.SelectedAnimalType);

        var anim = GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.SetTrigger("show");
        }
    }

    public void DoFreeRefresh()
    {
        if (FreeLifeButton.IsAdReady())
        {
            // Only a finished ad triggers the refresh. A skip or failure runs nothing, and the
            // null text is written into the ad panel's label.
            THUtils.Singleton<AdManager>.Instance.SetAdData(() => DoAnimalRefresh(0.25f), null, null, "AnimalRefresh");
            THUtils.Singleton<AdManager>.Instance.ShowAd();
        }
    }

    public void DoFullRefresh()
    {
        if (PlayerInventory.Lifes > 0)
        {
            PlayerInventory.UseLifes(1);
            DoAnimalRefresh(0.5f);

        }
        else
        {
            Close();
            THUtils.Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_SHOP, false);
            THUtils.Singleton<ShopScroller>.Instance.ScrollToLifes();
        }
    }

    private Action DoAnimalRefresh(float StaminaFactor)
    {
        // Clears the cooldown finish time before CheckResetStamina runs, then scales whatever
        // stamina results.
        PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime = DateTime.MinValue;
        PlayerInventory.SelectedAnimalInfo.CheckResetStamina();
        // Mathf.RoundToInt rounds halves to even. A stamina of 10 gives 2 with factor 0.25 (from
        // 2.5) and 5 with factor 0.5.
        PlayerInventory.SelectedAnimalInfo.Stamina = Mathf.RoundToInt(PlayerInventory.SelectedAnimalInfo.Stamina * StaminaFactor);
        Close();

        return null;
    }
}
