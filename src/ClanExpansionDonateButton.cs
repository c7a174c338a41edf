/*
 * Button for one clan expansion donation pack. SetupLoading clears both texts, while SetupWaiting
 * keeps the amount text; both hide the currency icon and show the throbber. Setup stores the pack
 * and fills in its formatted experience amount, price and currency icon. A click raises
 * OnDonationRequested with the stored pack.
 */
using System;
using BattleMechs.Client.Api.V1.Festival;
using UnityEngine;
using UnityEngine.UI;

public class ClanExpansionDonateButton : MonoBehaviour
{
    [SerializeField] private Text _amountText;
    [SerializeField] private Text _priceText;
    [SerializeField] private Image _currencyIcon;
    [SerializeField] private GameObject _throbber;

    public event Action<ClanExpansionPrice> OnDonationRequested;

    private ClanExpansionPrice _pack;

    public void SetupLoading()
    {
        _amountText.text = string.Empty;
        _priceText.text = string.Empty;
        _currencyIcon.gameObject.SetActive(false);
        _throbber.SetActive(true);
    }

    public void SetupWaiting()
    {
        _priceText.text = string.Empty;
        _currencyIcon.gameObject.SetActive(false);
        _throbber.SetActive(true);
    }

    public void Setup(ClanExpansionPrice pack)
    {
        gameObject.SetActive(true);
        // The pack's currency string is parsed into a currency type, whose name then selects the
        // icon sprite below.
        var currency = Price.CurrencyTypeByString(pack.Currency);
        var exp = pack.Experience;
        var price = pack.Price;

        _throbber.SetActive(false);
        _pack = pack;
        _amountText.text = UIUtils.GetFormattedStringForMoney(exp);
        _priceText.text = UIUtils.GetFormattedStringForMoney(price);
        _currencyIcon.gameObject.SetActive(true);
        ChangeIconById.Change(currency.ToString(), _currencyIcon.gameObject);
    }

    public void OnClicked()
    {
        OnDonationRequested?.Invoke(_pack);
    }
}
