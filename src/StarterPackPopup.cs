/*
 * Shows a purchase panel for one shop package. Show waits until ShopPackages and the IAP
 * controller's products are available, then builds the package's item under _content, initializes
 * it and wires its button to Hide. Hide closes the panel, stops the background catching raycasts
 * and destroys the item, so at most one item exists at a time.
 */
using THUtils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class StarterPackPopup : THUtils.Singleton<StarterPackPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Animator _panelAnimator;
    [SerializeField] private Transform _content;

    private SIS.IAPItem _iapItem;

    private void Start()
    {
    }

    public void Hide()
    {
        _panel.SetActive(false);
        _bg.raycastTarget = false;

        if (_iapItem != null)
        {
            Destroy(_iapItem.gameObject);
            _iapItem = null;
        }
    }

    public void Show(ShopPackages.Packages package)
    {
        // DelayUntil waits for the condition, so a Show called before the store is ready is
        // deferred, not dropped.
        this.DelayUntil(()=>ShopPackages.Instance != null && SIS.IAPManager.controller != null && SIS.IAPManager.controller.products != null, () =>
        {
            // Any earlier item is destroyed before the new one is built.
            if (_iapItem != null)
            {
                Destroy(_iapItem.gameObject);
            }

            // The package's enum name is used as the IAP id for both lookups.
            string key = package.ToString();
            _iapItem = ShopPackages.Instance.InstantiateIAPPrefab(package);
            _iapItem.transform.SetParent(_content);
            _iapItem.transform.localScale = Vector3.one;
            _iapItem.transform.localPosition = Vector3.zero;

            var btn = _iapItem.GetComponentInChildren<Button>();
            btn.onClick.AddListener(OnBuyClick);

            _iapItem.Init(SIS.IAPManager.GetIAPObject(key));
            Product p = SIS.IAPManager.controller.products.WithID(key);
            if (p != null)
            {
                // The store product init runs after the IAP object init, and only when the store
                // has a product with this id.
                _iapItem.Init(p);
            }

            _panel.SetActive(true);
            _panelAnimator.SetTrigger("show");

            // The background catches clicks only while the panel is shown.
            _bg.raycastTarget = true;
        });
    }

    private void OnBuyClick()
    {
        Hide();
    }
}
