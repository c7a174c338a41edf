/*
 * Holds the latest video-ad settings from the server and reports which display state a placement's
 * ad is in. Settings arrive through the Apply overloads and through purchase-success mail. Every
 * assignment posts a VideoAdSettingsChangedMailMessage so that subscribed buttons refresh. The
 * state queries combine server enablement, the ads service, the placement's ready or waiting
 * state, and the settings.
 */
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAdStateService : Service, IMailSubscriber<PurchaseRegisterSuccessMailMessage>
{
	private VideoAdStateMessage _videoAdSetting;

	public override void Begin()
	{
		MailMessenger.Subscribe<PurchaseRegisterSuccessMailMessage>(this);
	}

	public override void End()
	{
		MailMessenger.Unsubscribe<PurchaseRegisterSuccessMailMessage>(this);
	}

	public VideoAdStateMessage VideoAdSetting
	{
		get { return _videoAdSetting; }
		// Assigning posts the change notice even when the new value is null or equal to the old
		// one.
		private set
		{
			_videoAdSetting = value;
			MailMessenger.AddMessageToInbox(new VideoAdSettingsChangedMailMessage());
		}
	}

	public bool IsVisibleForPlacement(VideoAdInGame placementState)
	{
		return PlayerContext.AdsService.GetPlacementState(placementState) == PlacementState.Ready ||
		       PlayerContext.AdsService.GetPlacementState(placementState) == PlacementState.Waiting;
	}

	public bool IsVisible(VideoAdInGame placementState)
	{
		return Player.VideoAdEnabledByServer&& PlayerContext.AdsService.IsAdsEnables() &&
		       IsVisibleForPlacement(placementState);
	}

	/// <summary>
	/// Example: with the placement visible and forceAvailable false, settings with Available true
	/// give true. Settings with Available false give the charging state instead, and null settings
	/// give the unavailable state.
	/// </summary>
	public bool IsAvailableByStateMessage(VideoAdInGame placementState, bool forceAvailable)
	{
		return IsVisible(placementState) &&
		       ((VideoAdSetting != null && VideoAdSetting.Available) || forceAvailable);
	}

	public bool IsLoading(VideoAdInGame placementState, bool forceAvailable)
	{
		return IsAvailableByStateMessage(placementState, forceAvailable) &&
		       PlayerContext.AdsService.GetPlacementState(placementState) == PlacementState.Waiting;
	}

	public bool IsCharging(VideoAdInGame placementState, bool forceAvailable)
	{
		return IsVisible(placementState) && VideoAdSetting != null && !VideoAdSetting.Available &&
		       !forceAvailable;
	}

	/// <summary>
	/// This differs from IsLoading only in the placement state it checks, Ready rather than
	/// Waiting, so the two can never both be true.
	/// </summary>
	public bool AdCanBeShown(VideoAdInGame placementState, bool forceAvailable)
	{
		return IsAvailableByStateMessage(placementState, forceAvailable) &&
		       PlayerContext.AdsService.GetPlacementState(placementState) == PlacementState.Ready;
	}

	public bool IsUnavailable(VideoAdInGame placementState, bool availableWithoutCharging)
	{
		return IsVisible(placementState) && VideoAdSetting == null && !availableWithoutCharging;
	}

	public void Apply(UpgradeResponse response)
	{
		// Only a null response is skipped. A response whose VideoAd is null clears the settings,
		// which moves visible placements to unavailable unless forceAvailable is set.
		if (response != null)
		{
			VideoAdSetting = response.VideoAd;
		}
	}

	public void Apply(QuestList response)
	{
		if (response != null)
		{
			VideoAdSetting = response.VideoAd;
		}
	}

	public void Apply(BattleMechs.Client.Message.Gacha.GachaContainerSettings response)
	{
		if (response != null)
		{
			VideoAdSetting = response.VideoAd;
		}
	}

	public void Apply(BattleMechs.Client.Message.Chest.RegularChestInfoLite response)
	{
		if (response != null)
		{
			VideoAdSetting = response.VideoAdStateMessage;
		}
	}

	public void MailReceived(PurchaseRegisterSuccessMailMessage message)
	{
		if (message != null && message.Vpr != null)
		{
			VideoAdSetting = message.Vpr.VideoAd;
		}
	}
}
