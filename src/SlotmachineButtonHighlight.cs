/*
 * Each frame, shows the highlight object only while the current local time is past the stored time
 * when the next ad spin becomes available. This is the same check the slot machine uses for its ad
 * button.
 */
using CloudOnce;
using Google2u;
using SmartLocalization;
using System;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Rewards;

public class SlotmachineButtonHighlight : MonoBehaviour
{
    [SerializeField]
    private GameObject _highlight;

    // Update is called once per frame
    void Update()
    {
        _highlight.SetActive(DateTime.Now > CloudVariables.SlotmachineAdSpinAvailable);
    }
}
