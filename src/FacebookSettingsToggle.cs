/*
 * Keeps a toggle and its label in step with the Facebook login state, and logs in or out when the
 * player flips the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using SmartLocalization;

public class FacebookSettingsToggle : MonoBehaviour
{
	private bool _init;
	
	private void Awake()
	{
		GetComponent<Toggle>().onValueChanged.AddListener(Toggle);
	}

	private void OnEnable()
	{
		// The flag makes Toggle ignore the onValueChanged event fired by setting isOn below, so
		// opening the menu never starts a login or logout.
		_init = true;
		GetComponent<Toggle>().isOn = FB.IsLoggedIn;
		GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue(FB.IsLoggedIn ? "Menu.Button.SignOut" : "Menu.Button.SignIn");
		_init = false;
	}

	private void Toggle(bool value)
	{
		if (_init) return;
		if (!value)
			FacebookHandler.Instance.Logout();
		else
			FacebookHandler.Instance.Login();
		GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue(FB.IsLoggedIn ? "Menu.Button.SignOut" : "Menu.Button.SignIn");
	}
}
