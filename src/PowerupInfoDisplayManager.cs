/*
 * Fills this object's children with one PowerupInfoDisplay card per powerup and refreshes them
 * when the inventory loads, when a powerup levels up and when reward box contents are applied.
 * Child 0 is a template. Children after it are reused in order, extra cards are cloned from the
 * template, and leftover children are hidden. _lockedOnly chooses between locked and unlocked
 * powerups, and in locked mode the level-up event is not subscribed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using _WildCity.Data;
using _WildCity.Rewards;

public class PowerupInfoDisplayManager : MonoBehaviour {
    [SerializeField] private bool _lockedOnly;

    private void Awake() {
        // If the inventory has not loaded yet, the first build waits for the Loaded event.
        if (PlayerInventory.HasLoaded) {
            UpdateButtons();
        }
        else {
            PlayerInventory.Loaded += UpdateButtons;
        }

        if (!_lockedOnly) {
            PlayerInventory.PowerupLevelUp += OnPowerupLevelUp;
        }
        RewardBoxesInventory.BoxContentApplied += RewardBoxesInventoryOnBoxContentApplied;
    }

    private void RewardBoxesInventoryOnBoxContentApplied() {
        UpdateButtons();
    }

    private void OnPowerupLevelUp(PowerupType powerupType, int level) {
        UpdateButtons();
    }

    public void OnDestroy() {
        // Every handler is removed, including ones that were never added; removing a delegate that
        // is not in the event does nothing.
        PlayerInventory.Loaded -= UpdateButtons;
        PlayerInventory.PowerupLevelUp -= OnPowerupLevelUp;
        RewardBoxesInventory.BoxContentApplied -= RewardBoxesInventoryOnBoxContentApplied;
    }

    private void UpdateButtons() {
        GameObject template = transform.GetChild(0).gameObject;
        // The template is turned on while cloning so that clones start active, and it is turned
        // off again at the end.
        template.SetActive(true);
        List<PowerupType> all = PlayerInventory.AllPowerupTypes;
        List<PowerupType> unlocked = PlayerInventory.UnlockedPowerupTypes();
        List<PowerupType> locked = all.Except(unlocked).ToList();

        List<PowerupType> builds = _lockedOnly ? locked : unlocked;
        // Cards are ordered by the config's minimum level, lowest first.
        builds = builds.OrderBy(o => Google2u.GSPowerupConfig.Instance.GetRow(o.ToString())._MinLevelReached).ToList();

        for (int a = 0; a < builds.Count; a++) {
            var powerup = builds[a];
            var info = PlayerInventory.GetPowerupInfo(powerup);
            GameObject newPowerupButton;
            // Card a sits at child a + 1 because of the template. Each clone is appended as the
            // last child, so the indices stay aligned as childCount grows.
            if (a + 1 < transform.childCount) {
                newPowerupButton = transform.GetChild(a + 1).gameObject;
                newPowerupButton.SetActive(true);
            }
            else {
                newPowerupButton = GameObject.Instantiate(template);
                newPowerupButton.transform.SetParent(transform);
                newPowerupButton.transform.localPosition = Vector3.zero;
                newPowerupButton.transform.localScale = Vector3.one;
            }
            newPowerupButton.GetComponent<PowerupInfoDisplay>().ShowInfo(powerup, info);
        }

        // With 3 powerups and 5 children, children 4 and onward are hidden.
        for (int a = builds.Count; a < transform.childCount - 1; a++) {
            transform.GetChild(a + 1).gameObject.SetActive(false);
        }

        template.SetActive(false);
    }
}
