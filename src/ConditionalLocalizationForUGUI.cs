/*
 * Uses the serialized alternative localization key whenever the subclass's CheckCondition is true,
 * and the base key otherwise.
 */
using UnityEngine;

public abstract class ConditionalLocalizationForUGUI : GameUI.LocalizationForUGUI
{
    [SerializeField] private string _localizationIfCondition;

    protected abstract bool CheckCondition();

    protected override string GetKey()
    {
        return CheckCondition() ? _localizationIfCondition : base.GetKey();
    }
}
