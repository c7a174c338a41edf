/*
 * Displays one influence pack in the shop: the amount, an icon chosen by SKU and the price, and it
 * runs the purchase. The price stays hidden behind a waiting animation until `RefreshPrice` is
 * called. A purchase shows the loading splash, and both the success and the failure callbacks only
 * hide it.
 */
using Game.Core;
using Game.Localization;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class InfluenceShopListElement : MonoBehaviour
{
    [SerializeField] private Text _count;
    [SerializeField] private Text _price;
    [SerializeField] private ChangeIconById _image;
    [SerializeField] private Animator _waitForserverResponseAnimation;
    [SerializeField] private GameObject _priceBlock;

    private MoneyController.Product _product;

    private const string ItemPrefabPath = "UI/ListElements/InfluenceShopElement";

    public static InfluenceShopListElement Create(MoneyController.Product product,  Transform parent)
    {
        var listElement = UIUtils.InstantinateElement(ItemPrefabPath).GetComponent<InfluenceShopListElement>();
        // `false` keeps the prefab's local layout under the new parent.
        listElement.gameObject.transform.SetParent(parent, false);
        // `_product` is stored here, and `OnBuyButtonClick` and `RefreshPrice` depend on it.
        listElement.SetupProductInfo(product);
        return listElement;
    }

    public void OnBuyButtonClick()
    {
        MenuContext.CoreGameUI.ShowLoadingSplash(true);
        ApplicationContext.MoneyController.InfluenceBankOptionConvert(_product, OnBuySuccess, OnBuyFailed);
    }

    public void RefreshPrice()
    {
        _waitForserverResponseAnimation.gameObject.SetActive(false);
        _priceBlock.SetActive(true);
        // The localized price is expected to be available by the time this is called. Until then,
        // only the animation is visible.
        _price.text = _product.LocalizedPrice;
    }

    private void OnBuySuccess()
    {
        MenuContext.CoreGameUI.HideLoadingSplash();
    }

    private void OnBuyFailed(PlayerRequestFailInfo info)
    {
        // The failure details are not shown. The splash is simply removed.
        MenuContext.CoreGameUI.HideLoadingSplash();
    }

    private void SetupProductInfo(MoneyController.Product product)
    {
        _product = product;

        _count.text = _product.Amount.ToString();
        ChangeIconById.Change(_product.Sku, _image.gameObject);

        _priceBlock.SetActive(false);
        _waitForserverResponseAnimation.gameObject.SetActive(true);
    }
}
