/*
 * One circle per charge slot: backgrounds mark the slots up to the maximum and fill images mark
 * the current charges. A separate progress bar counts the reload in seconds. A ready sound is
 * posted whenever the charge count rises.
 */
using Game.Mail;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AbilityChargeViewWithCircles : AbilityChargeView
{
    [SerializeField] private ChargeView[] _chargeViews;

    private int _maxCharges;
    private int _chargesCount;

    public override void SetMaxCharges(int maxCharges)
    {
        for (var i = 0; i < _chargeViews.Length; i++)
        {
            // Slots beyond maxCharges are hidden. If maxCharges is larger than the array, the
            // extra charges have no circle.
            _chargeViews[i].Background.enabled = i < maxCharges;
        }

        _maxCharges = maxCharges;
        // The count starts at the maximum, so a first SetCharges at full does not trigger the
        // ready sound.
        _chargesCount = maxCharges;
    }

    public override void SetCharges(int charges)
    {
        for (var i = 0; i < _chargeViews.Length; i++)
        {
            _chargeViews[i].Charge.enabled = i < charges;
        }

        if (charges >= _maxCharges)
        {
            _reloadingPanel.SetActive(false);
        }

        // The sound plays only when the count goes up, for example from 1 to 2. A repeat or a drop
        // stays silent.
        if (_chargesCount < charges)
        {
            MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(BattleSoundType.AbilityIsReady));
        }

        _chargesCount = charges;
    }

    public override void ShowChargeReloading(float duration)
    {
        // The maximum is the duration in seconds, matching ReloadingValue, which returns elapsed
        // seconds. The bar therefore fills from 0 to full over the reload.
        _reloadingProgress.max = duration;
        base.ShowChargeReloading(duration);
    }

    protected override float ReloadingValue(float currentTime, float startTime, float duration)
    {
        return currentTime - startTime;
    }

    protected override void ReloadingEnd()
    {
        _reloadingPanel.SetActive(false);
    }



    [Serializable]
    private struct ChargeView
    {
        public Image Background;
        public Image Charge;
    }
}
