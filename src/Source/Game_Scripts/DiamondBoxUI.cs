using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _WildCity;
using SmartLocalization;
using _WildCity.Rewards;

/// <summary>
/// UI for the diamond box button
/// </summary>
public class DiamondBoxUI : MonoBehaviour
{
	[SerializeField] private Text _diamondCountText;
	[SerializeField] private Button _button;
	[SerializeField] private Text _CountdownText;
	[SerializeField] private GameObject _diamondCountParent;
	[SerializeField] private GameObject _openTextGameobject;
		
	private bool _init;
		
	private void Start()
	{
		_button.interactable = false;
		_button.onClick.AddListener(OnClick);
		if (PlayerInventory.HasLoaded)
			Init();
		else
			PlayerInventory.Loaded += Init;
	}
		
	private void OnClick()
	{
		RewardBoxesInventory.Instance.OpenBox(RewardBoxFactory.CreateGenericRewardBox("Diamond"), true);
		_button.interactable = false;
        CloudManager.Instance.Save();
    }

    private IEnumerator DoUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
        }
    }

    private void Init()
	{
		_init = true;
		TutorialManager.Instance.StartCoroutine(DoUpdate());
	}
}
