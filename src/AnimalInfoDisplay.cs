using _WildCity.Data;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class AnimalInfoDisplay : MonoBehaviour
{
    [SerializeField] private AnimalType _animal;
    [SerializeField] private Image _animalImage;
    [SerializeField] private Text _levelText;
    [SerializeField] private GameObject _levelUpAvailable;

    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(isOn => AnimalInfoPopup.Instance.Show(_animal));
        PlayerInventory.Loaded += UpdateInfo;
        PlayerInventory.AnimalItemsAdded += UpdateInfo;
        PlayerInventory.AnimalLevelUp += OnAnimalLevelUp;
    }

    private void OnDestroy()
    {
        PlayerInventory.Loaded -= UpdateInfo;
        PlayerInventory.AnimalItemsAdded -= UpdateInfo;
        PlayerInventory.AnimalLevelUp -= OnAnimalLevelUp;
    }

    private void OnEnable()
    {
        if (PlayerInventory.HasLoaded)
        {
            UpdateInfo();
        }
    }

    private void OnAnimalLevelUp(AnimalType animal, int level)
    {
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        PlayerInventory.AnimalLevelInfo info = PlayerInventory.GetAnimalInfo(_animal);
        bool owned = info.Level >= 1;
        _animalImage.sprite = owned ? AnimalPrefabSettings.Instance.GetMenuSprite(_animal) : AnimalPrefabSettings.Instance.GetMenuSpriteSilhouette(_animal);
        _levelText.text = owned ? LanguageManager.Instance.GetTextValue("Menu.Label.Level") + " " + info.Level : string.Empty;
        _levelUpAvailable.SetActive(owned && PlayerInventory.CheckAnimalLevelUpAmountOnly(_animal));
    }
}
