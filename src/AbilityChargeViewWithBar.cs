/*
 * Bar display whose range is 0 to maxCharges and whose value is the whole charges plus the elapsed
 * fraction of the current reload.
 */
using Game.Mail;
using UnityEngine;

public class AbilityChargeViewWithBar : AbilityChargeView
{
    [SerializeField] private bool _hideBarWhenFull;



    private int _maxCharges;
    private int _charges;

    public override void SetMaxCharges(int maxCharges)
    {
        _reloadingProgress.max = maxCharges;
        _maxCharges = maxCharges;
    }

    public override void SetCharges(int charges)
    {
        _charges = charges;

        // When the charges are full, the panel stays visible unless _hideBarWhenFull is set.
        if (charges >= _maxCharges)
        {
            _reloadingPanel.SetActive(!_hideBarWhenFull);
        }
    }

    protected override float ReloadingValue(float currentTime, float startTime, float duration)
    {
        // With 2 charges and 1.5 s gone of a 3 s reload, the bar shows 2.5 out of the maximum.
        return (float)_charges + ((currentTime - startTime) / duration);
    }
}
