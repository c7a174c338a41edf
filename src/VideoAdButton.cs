/*
 * Drives a video-ad button that switches between available, loading, recharging and unavailable
 * content according to VideoAdStateService. The button refreshes on Start, on SetActive(true) and
 * whenever a settings-changed mail message arrives, which the service posts on every settings
 * change. While the ad is loading, a coroutine triggers another refresh every three seconds.
 */
using System;
using System.Collections;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using JetBrains.Annotations;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdSettingsChangedMailMessage : MailMessage
{
	/// <summary>
	/// Each instance is stored as an immediate notification whose id is generated from the type
	/// name.
	/// </summary>
	public VideoAdSettingsChangedMailMessage() 
		: base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(VideoAdSettingsChangedMailMessage).ToString()))
	{}
}

public class VideoAdButton : MonoBehaviour, IMailSubscriber<VideoAdSettingsChangedMailMessage>
{
	[SerializeField] private Text _availableText;
	[SerializeField] private Text _chargingText;
	[SerializeField] private Button _button;
	[SerializeField] private GameObject _availableContent;
	[SerializeField] private GameObject _loadingContent;
	[SerializeField] private GameObject _unavailableContent;
	[SerializeField] private GameObject _rechargeContent;
	[SerializeField] private VideoAdInGame _placement;
	/// <summary>
	/// This flag is passed to every state query as forceAvailable. When true, the button is
	/// available or loading even with no settings or with settings marked unavailable, and it never
	/// shows charging or unavailable content.
	/// </summary>
	[SerializeField] private bool _availableWithoutCharging;

	private VideoAdStateMessage _settings;
	private Coroutine _waitingCoroutine;

	private const string CommonVideoAvailableTag = "videoad/watch_video";
	private const string BattleRewardVideoAvailableTag = "videoad/increase_reward";
	private const string ReduceVideoAvailableTag = "videoad/reduce";
	private const string AddQuestProgressVideoAvailableTag = "videoad/add_progress";
	private const string GachaRollVideoAvailableTag = "videoad/open_for_free";
	private const string VideoChargingTag = "videoad/battles_required";
	
	private const float WaitingTimeout = 3f;

	public Button BaseButton
	{
		get { return _button; }
	}

	public void SetActive(bool needActivate)
	{
		// The button shows only when activation is requested and the service reports the placement
		// as visible.
		_button.gameObject.SetActive(needActivate && MenuContext.VideoAdStateService.IsVisible(_placement));

		if (needActivate)
		{
			Refresh();
		}
	}

	public void MailReceived(VideoAdSettingsChangedMailMessage message)
	{
		Refresh();
	}

	private void Start()
	{
		// The label is also rebuilt in Refresh, so the minute values inside it follow later settings
		// changes.
		_availableText.text = GetLocalization();
		Refresh();
		MailMessenger.Subscribe(this);
	}

	private void OnDestroy()
	{
		StopCoroutine();
		MailMessenger.Unsubscribe(this);
	}

	public void Refresh()
	{
		_settings = MenuContext.VideoAdStateService.VideoAdSetting;
		_availableText.text = GetLocalization();
		
		// The label is updated even when the object is inactive, but content panels,
		// interactability and the waiting coroutine stay as they were.
		if (!gameObject.IsActive())
		{
			return;
		}
		
		var available = MenuContext.VideoAdStateService.AdCanBeShown(_placement, _availableWithoutCharging);
		var loading = MenuContext.VideoAdStateService.IsLoading(_placement, _availableWithoutCharging);
		var charging = MenuContext.VideoAdStateService.IsCharging(_placement, _availableWithoutCharging);
		var unavailable = MenuContext.VideoAdStateService.IsUnavailable(_placement, _availableWithoutCharging);
		
		_availableContent.SetActive(available);
		_loadingContent.SetActive(loading);
		_rechargeContent.SetActive(charging);
		_unavailableContent.SetActive(unavailable);

		// Only the available state makes the button clickable. At most one of the four state flags
		// from the service can be true.
		_button.interactable = available;
		_button.gameObject.SetActive(MenuContext.VideoAdStateService.IsVisible(_placement));
		
		if (_settings != null)
		{
			_chargingText.text = Localization.GetFormattedText(VideoChargingTag, true, _settings.BattlesLeft);			
		}
		// Each refresh that still sees loading restarts the three-second wait, so polling
		// continues until the placement leaves the waiting state.
		if (loading)
		{
			StopCoroutine();
			_waitingCoroutine = StartCoroutine(WaitingCoroutine());
		}
	}

	private void StopCoroutine()
	{
		_waitingCoroutine.May(StopCoroutine);
		_waitingCoroutine = null;
	}
	
	[NotNull] 
	private string GetLocalization()
	{
		switch (_placement)
		{
			case VideoAdInGame.PostcombatDoubleReward:
			case VideoAdInGame.PostcombatPopupIncreaseReward:
			case VideoAdInGame.PostcombatBattleChestTabReward:
				return Localization.GetText(BattleRewardVideoAvailableTag, true);
			case VideoAdInGame.GachaOpenChest:
				return Localization.GetText(GachaRollVideoAvailableTag, true);
			case VideoAdInGame.UpgradePopupProgress:
			case VideoAdInGame.RecommendationProgress:
				// When no settings have arrived, the minute count falls back to 0. With
				// UpgradeMinutes of 15, the reduce text is formatted with 15.
				return Localization.GetFormattedText(ReduceVideoAvailableTag, true, _settings?.UpgradeMinutes ?? 0);
			case VideoAdInGame.QuestProgress:
				return Localization.GetText(AddQuestProgressVideoAvailableTag, true);
			case VideoAdInGame.RegularChestSkip:
				return Localization.GetFormattedText(ReduceVideoAvailableTag, true, _settings?.RegularChestBoostMinutes ?? 0);
			default:
				return Localization.GetText(CommonVideoAvailableTag, true);
		}
	}

	private IEnumerator WaitingCoroutine()
	{
		yield return new WaitForSeconds(WaitingTimeout);
		Refresh();
	}
}
