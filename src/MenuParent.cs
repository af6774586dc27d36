/*
 * Enables the menu mask on Awake, plays background music only while LevelReached is at least 0,
 * and sends a menu-reached event once app loading progress reaches 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuParent : THUtils.Singleton<MenuParent>
{
	
	[SerializeField]
	private RectMask2D _rectMask;

	[SerializeField]
	private GameObject _bgMusic;

	protected override void Awake()
	{
		base.Awake();

		_rectMask.enabled = true;
	}

	void OnEnable()
	{
		_bgMusic.SetActive(CloudOnce.CloudVariables.LevelReached >= 0);
	}

	public void Start()
	{
		StartCoroutine(TrackMenuLoaded());
	}

	private IEnumerator TrackMenuLoaded()
	{
		while (AppStartManager.LoadingProgress < 1)
		{
			yield return null;
		}
		
		ResultsMenu.SendAdjustEvent("Menu.Reached");
	}
}
