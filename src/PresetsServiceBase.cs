/*
 * Base for preset services. It holds ActivePreset, restores it from PlayerPrefs on Begin, and
 * creates its strategy lazily. TryChangeSet validates the new index through CanSelectPreset,
 * assigns it, runs the OnChanged hook and posts a PresetChangedMailMessage. Subclasses supply the
 * strategy and may override the selection and lock checks.
 */
using Game.Core;
using Game.Mail;
using JetBrains.Annotations;
using Scripts.Utils;
using UnityEngine;

public abstract class PresetsServiceBase : Service
{
    /// <summary>
    /// PlayerPrefs key under which the chosen preset index is stored.
    /// </summary>
    private const string SelectedPresetKey = "SelectedHangarPreset";

    private IPresetsServiceStrategy _strategy;

    protected abstract IPresetsServiceStrategy CreateStrategy();

    public int ActivePreset { get; protected set; }

    /// <summary>
    /// Created on first access and cached for the instance's lifetime.
    /// </summary>
    protected IPresetsServiceStrategy Strategy => _strategy ?? (_strategy = CreateStrategy());

    public override void Begin()
    {
        base.Begin();
        CreateStrategy();
        ActivePreset = LoadSavedPresetIndex();
    }

    public virtual bool CanSelectPreset(int newSet)
    {
        if (!IsPresetSwitchUnlocked())
        {
            return false;
        }

        // Besides the unlock check, presets must be available and the index must pass InListRange
        // against the server's preset count.
        return Player.PresetsServerData.Available && newSet.InListRange(Player.ServerPlayerData.HangarPresetsCount);
    }

    public bool TryChangeSet(int newSet)
    {
        if (!CanSelectPreset(newSet))
        {
            return false;
        }

        ActivePreset = newSet;

        // The order matters: subclasses see the new ActivePreset in OnChanged, and the mail
        // message is posted after that.
        OnChanged();

        MailMessenger.AddMessageToInbox(new PresetChangedMailMessage());
        return true;
    }

    [UsedImplicitly]
    public virtual bool IsPresetSwitchUnlocked()
    {
        return true;
    }

    private int LoadSavedPresetIndex()
    {
        var presetIndex = PlayerPrefs.GetInt(SelectedPresetKey, 0);
        // Without server data the saved index is returned unchecked; otherwise an index outside
        // the preset count resets to 0.
        return Player.ServerPlayerData == null ? presetIndex :
            (presetIndex.InListRange(Player.PresetsServerData.Count) ? presetIndex : 0);
    }

    protected void SavePresetChoice()
    {
        PlayerPrefs.SetInt(SelectedPresetKey, ActivePreset);
    }

    protected virtual void OnChanged()
    {
    }
}
