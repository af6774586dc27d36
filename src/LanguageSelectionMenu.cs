/*
 * Builds one toggle per supported language by cloning the first child as a template, with the
 * current language turned on. Picking a language switches to it, stores its code in PlayerPrefs
 * under "lang", and swaps this panel back to the settings panel.
 */
using UnityEngine.UI;
using UnityEngine;
using SmartLocalization;

public class LanguageSelectionMenu : MonoBehaviour
{
    [SerializeField] private Graphic _bg;
    [SerializeField] private GameObject _panel;

    [SerializeField] private Graphic _settingsBg;
    [SerializeField] private GameObject _settingsPanel;

    public void Awake()
    {
        // The first child is only a template: copies are appended after it and it is hidden at the
        // end.
        Transform originalChild = transform.GetChild(0);

        var languages = LanguageManager.Instance.GetSupportedLanguages();
        for (int i = 0; i < languages.Count; i++)
        {
            var language = languages[i];
            var newT = Instantiate(originalChild);
            newT.SetParent(transform);
            newT.localScale = Vector3.one;
            newT.GetComponentInChildren<Text>().text = UppercaseFirst(language.nativeName);
			Toggle toggle = newT.GetComponent<Toggle> ();
			// isOn is set before the listener is added, so marking the current language does not
			// trigger a language change.
			toggle.isOn = (LanguageManager.Instance.CurrentlyLoadedCulture == language);
			toggle.onValueChanged.AddListener ((isOn) => {
				// Only a toggle being turned on acts; calls for toggles turning off are ignored.
				if(isOn)
				{
					LanguageSelect(language);
					this.Hide();
				}
			});
        }

        originalChild.gameObject.SetActive(false);
    }

    private void Hide()
    {
        _panel.SetActive(false);
        // Raycast targets are swapped so input goes to the settings background instead of this
        // one.
        _bg.raycastTarget = false;
        _settingsPanel.SetActive(true);
        _settingsBg.raycastTarget = true;
    }

    private string UppercaseFirst(string s)
    {
        // Capitalizes the first character of the native name, e.g. "español" becomes "Español".
        return char.ToUpper(s[0]) + s.Substring(1);
    }

    private void LanguageSelect(SmartCultureInfo language)
    {
        LanguageManager.Instance.ChangeLanguage(language.languageCode);
        PlayerPrefs.SetString("lang", language.languageCode);
    }
}
