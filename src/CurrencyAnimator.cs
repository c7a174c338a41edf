/*
 * Animates a currency label when a value-change mail message for its own currency type arrives.
 * While enabled, it is subscribed to MailMessenger. A matching message is marked read, and then
 * the label either counts from current to target over _animationPeriod seconds, with a tint and a
 * playing Animation, or is written directly when the values are equal. Disabling unsubscribes and
 * restores the label's original color.
 */
using Game.Mail;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyAnimator : MonoBehaviour, IMailSubscriber<CurrencyValueChangedMailMessage>
{

    [SerializeField] private float _animationPeriod;
    [SerializeField] private Color _positiveColor = Color.white;
    [SerializeField] private Color _negativeColor = Color.white;
    [SerializeField] private Price.CurrencyType _type;

    private Animation _anim;
    private Text _label;
    private Color _defaultColor;

    private void Awake()
    {
        _anim = GetComponentInChildren<Animation>();
        _label = GetComponentInChildren<Text>();
        // Saved once, so that OnDisable and the end of the counting coroutine can put the label
        // back to this color.
        _defaultColor = _label.color;
    }

    private void OnEnable()
    {
        MailMessenger.Subscribe(this);
    }

    private void OnDisable()
    {
        MailMessenger.Unsubscribe(this);
        _label.color = _defaultColor;
    }

    public void SetType(Price.CurrencyType type)
    {
        _type = type;
    }

    public void MailReceived(CurrencyValueChangedMailMessage message)
    {
        // Only messages for this currency are marked read.
        if (message.Type == _type)
        {
            MailMessenger.MarkMessageAsRead(message);
            if(message.Current != message.Target)
            {
                StartCoroutine(LabelCountingCoroutine(message.Current, message.Target));
            }
            else
            {
                _label.text = UIUtils.GetFormattedStringForMoney(message.Target);
            }
        }
    }

    IEnumerator LabelCountingCoroutine(long current, long target)
    {
        float time = _animationPeriod;
        // Units per second; counting from 100 to 400 over a 2-second period gives 150.
        float step = (target - current) / _animationPeriod;
        double temp = current;

        // Positive color for an increase, negative color for a decrease.
        _label.color = target > current ? _positiveColor : _negativeColor;
        _anim.Play();

        while (time > 0f)
        {
            yield return null;

            temp += step * Time.deltaTime;
            // Accumulated in a double and truncated each frame, so fractional steps are not lost
            // between frames.
            current = (long)temp;
            _label.text = UIUtils.GetStringForResourcePanel(current);

            time -= Time.deltaTime;
        }
        // After the period the label shows exactly target, whatever the accumulated value reached.
        _label.text = UIUtils.GetStringForResourcePanel(target);
        _anim.Stop();
        _label.color = _defaultColor;
    }
}
