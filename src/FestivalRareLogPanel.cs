/*
 * Shows a rotating log of rare festival rewards won by other players, one winner at a time. Awake
 * merges the serialized preset list into one flag value and subscribes to winner-log updates. Each
 * update or timer tick runs UpdateLogInfo. It takes the next winner for those presets, fills the
 * nickname, reward, style icon and glow, plays the show clip, and schedules the next tick 10 to 14
 * seconds later. Only one wait coroutine is tracked in _updateRareWinnerCoroutine, and a log event
 * starts an update only when none is pending. Disabling stops the wait and records how far the
 * show clip had played, so OnEnable can resume it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game;
using Game.Shards;
using Core = Game.Core;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;
using Type = MVCS.Services.Happenings.HappeningPreset.Type;

public class FestivalRareLogPanel : MonoBehaviour {
    #region MEMBERS

    /// <summary>
    /// Bounds in seconds for the random delay between two shown winners; the delay is drawn anew
    /// for each wait.
    /// </summary>
    private const float MIN_UPDATE_INTERVAL = 10f;
    private const float MAX_UPDATE_INTERVAL = 14f;
    [SerializeField] public Animation LogAnimation;
    [SerializeField] public AnimationClip ShowAnimationClip;
    [SerializeField] public List<Type> SupportedPresets;
    [SerializeField] private bool _isInteractable;
    /// <summary>
    /// Union of all entries in SupportedPresets, built with bitwise OR in Awake and passed to
    /// GetNext as one filter.
    /// </summary>
    private Type _supportedPresets = Type.None;

    private Coroutine _updateRareWinnerCoroutine;
    /// <summary>
    /// Winner currently on display; the click handler opens its happening from this field.
    /// </summary>
    private WinnerLogItem _lastShowedItem;
    private readonly LinkNode _ = new LinkNode();
    /// <summary>
    /// Playback time of the show clip saved in OnDisable, or zero when the clip was not playing.
    /// </summary>
    private float _animationTime;

    #endregion

    #region PROPERTIES

    private GameUI.UI_3._0.CommonLinks.ContentItemInfoRenderer ContentItem { get { return _.RequireLinks<GameUI.UI_3._0.CommonLinks.ContentItemInfoRenderer>(string.Empty); } }
    private TintSwitcher GlowEffect { get { return _.GetComponent<TintSwitcher>("#glow-effect"); } }
    private ChangeIconById HappeningIcon { get { return _.GetComponent<ChangeIconById>("#happening-icon"); } }
    private Text NicknameText { get { return _.GetComponent<Text>("#nickname"); } }
    private ChangeIconById Icon { get { return _.GetComponent<ChangeIconById>("#iconReward"); } }

    #endregion

    #region MONOBEHAVIOUR

    private void Awake() {
        _.SetRoot(transform);
        // For example, two listed presets are OR-ed into one value, so a single GetNext query
        // covers both.
        SupportedPresets.ForEach(x => { _supportedPresets |= x; });
        Game.Core.MenuContext.HappeningWinners.WinnersLogUpdated.MapListener(WinnerLogUpdatedHandler).DisposeWith(this);
        var logButton = gameObject.GetComponentInChildren<Button>();
        if (logButton != null) {
            logButton.onClick.MapListener(LogClickHandler).DisposeWith(this);
        }
    }

    private void LogClickHandler() {
        // Clicks do nothing unless the panel is marked interactable and a winner has already been
        // shown.
        if (!_isInteractable || _lastShowedItem == null) {
            return;
        }
        var happening = Game.Core.MenuContext.Happenings.GetHappeningByPreset<IHappening>(_lastShowedItem.Preset);
        happening.May(Game.Core.MenuContext.OpenHappeningViewSignal.Dispatch);
    }

    private void OnDestroy() {
        this.DisposeBy();
    }

    #endregion

    #region UPDATE LOG

    private void WinnerLogUpdatedHandler() {
        // A pending wait already leads to an update, so a log event during it is ignored rather
        // than cutting the current display short.
        if (_updateRareWinnerCoroutine == null) {
            var supportedPresets = _supportedPresets;
            UpdateLogInfo(supportedPresets);
        }
    }

    private void OnEnable() {
        RescheduleUpdate();
        // Resumes the show clip at the saved time: if it was disabled 0.4 s in, it continues from
        // 0.4 s.
        if (_animationTime > 0) {
            LogAnimation[ShowAnimationClip.name].time = _animationTime;
            LogAnimation[ShowAnimationClip.name].speed = 1f;
            LogAnimation.Play(ShowAnimationClip.name);
        }
    }

    private void OnDisable() {
        if (LogAnimation.isPlaying) {
            _animationTime = LogAnimation[ShowAnimationClip.name].time;
        } else {
            _animationTime = 0f;
        }
        _updateRareWinnerCoroutine.May(StopCoroutine);
        _updateRareWinnerCoroutine = null;
    }

    private void UpdateLogInfo(Type supportedPresets) {
        // None of the listed presets is among the active happening types, so nothing is shown now
        // but polling goes on.
        if (!CanShowLogs()) {
            RescheduleUpdate();
            return;
        }
        _lastShowedItem = Game.Core.MenuContext.HappeningWinners.GetNext(supportedPresets);
        var drop = _lastShowedItem.May(it => it.Drop);
        var hasDrop = drop != null;
        // With no next winner or no drop, the whole panel is hidden, which runs OnDisable and
        // stops the pending wait.
        if (!hasDrop) {
            gameObject.TrySetActive(false);
            return;
        }
        var happening = Game.Core.MenuContext.Happenings.GetActiveHappeningByPreset<IHappening>(_lastShowedItem.Preset);
        // The winner's happening is not active, so the current display stays and the next tick
        // tries again.
        if (happening == null) {
            RescheduleUpdate();
            return;
        }
        ChangeIconById.Change(_lastShowedItem.StyleId, HappeningIcon.gameObject);
        GlowEffect.SetTint(_lastShowedItem.StyleId, null);
        ShowItem(_lastShowedItem.Drop);
        RescheduleUpdate();
    }

    private void ShowItem(DropItem item) {
        NicknameText.text = item.nickname;
        ContentItem.SetData(item.ContentItemInfo);
        LogAnimation.Play(ShowAnimationClip.name);
        var iconId = item.ContentItemInfo.Type;
        // Shard rewards get a MECH or EQUIP icon depending on what the shard belongs to; any other
        // type uses its type string as the icon id.
        switch (item.ContentItemInfo.Type) {
            case "SHARD":
                iconId = Game.Core.PlayerContext.ShardsService.IsMechShard(item.ContentItemInfo.Id) ? "MECH" : "EQUIP";
                break;
        }
        ChangeIconById.Change(iconId, Icon.gameObject);
    }

    private bool CanShowLogs() {
        var active = Game.Core.MenuContext.Happenings.GetActiveTypes();
        // Checked against the serialized list, not the merged flag value.
        return SupportedPresets.Any(x => active.Contains(x));
    }

    private void RescheduleUpdate() {
        // Stops any earlier wait first, so a single coroutine drives the updates.
        _updateRareWinnerCoroutine.May(StopCoroutine);
        isActiveAndEnabled.May(() => { _updateRareWinnerCoroutine = StartCoroutine(StartWaitNextUpdate()); });
    }

    private IEnumerator StartWaitNextUpdate() {
        // Float Random.Range gives a value from 10 to 14 inclusive, for example 12.3 seconds.
        var second = UnityEngine.Random.Range(MIN_UPDATE_INTERVAL, MAX_UPDATE_INTERVAL);
        yield return new WaitForSeconds(second);
        UpdateLogInfo(_supportedPresets);
    }

    #endregion
}
