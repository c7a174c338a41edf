/*
 * Shows a reward in its Text: a formatted money amount when desc is null or empty, otherwise the
 * localized desc in its original case.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;

public class RewardElement : MonoBehaviour
{
    public RewardElementType Type;

    [SerializeField] private Text _text;

    public void Set(long amount, string desc = null)
    {
        if (string.IsNullOrEmpty(desc))
        {
            _text.text = UIUtils.GetFormattedStringForMoney(amount);
        }
        else 
        {
            // amount is ignored when a description is given.
            _text.text = Localization.GetText(desc, false);
        }
    }
}
