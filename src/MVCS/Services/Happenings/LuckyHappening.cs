/*
 * Adds lottery actions to a permanent happening: spinning a gacha container, resetting one, and
 * announcing new lotteries. Server responses carry an override container. ApplyContainer puts it
 * into GachaContainers at the same index and rebinds it in the context container under
 * LuckyContainer, so code resolving that id gets the new settings. ContainersLoaded also opens a
 * start popup for each source id of each popup in the client settings.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Utilities;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Popup;
using Game.Core;
using MVCS.Model;
using MVCS.Services.Happenings.Containers;
using MVCS.View.Gacha.LotteryStartPopup;
using Solvovel.App.MVCS.Installer;
using RSG;
using Scripts.Utils;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services.Happenings
{
	public class LuckyHappening : PermanentHappening
	{
		[Inject(Id = MVCSInstallerKeys.ContextContainer)] private DiContainer _container;
		[Inject] MVCS.Controller.GachaResetSignal _gachaResetSignal;
		
		/// <summary>
		/// After the new container is swapped in, the wallet change from the response is applied
		/// and GachaResetSignal is dispatched with the new container, in that order.
		/// </summary>
		public IPromise<PlayerRewardMessage> ResetContainer(string containerId)
		{
			// The error handler runs before the Then steps and passes the error on, so those
			// steps are skipped.
			return _api
				.ResetGachaContainer(_gachaEventSettings.GachaPresetType, containerId)
				.Catch(e => { RequestErrorHandler(e); throw e; })
				.Then(x => ApplyContainer(x.OverrideContainer))
				.Then(x => MenuContext.Wallet.Apply(x))
				.Then(x => _gachaResetSignal.Dispatch(x.OverrideContainer));
		}
		
		public IPromise<PlayerRewardMessage> Spin(string itemId, string containerId, List<string> excludedItems = null)
		{
			// containerId must match a loaded container, since Find returns null otherwise. An
			// itemId not among its rewards gives SelectedIndex -1.
			var targetBox = GachaContainers.Find(x => x.Id == containerId);
			var index = targetBox.Rewards.FindIndex(x => x.Id == itemId);
			var presetType = _gachaEventSettings.GachaPresetType;

			return _api
				.OpenGachaContainer(new GachaOpenMessage
				{
					PresetType = presetType,
					ContainerId = containerId,
					ExcludedItemIds = excludedItems,
					SelectedIndex = index,
				})
				.Catch(e => { RequestErrorHandler(e); throw e; })
				.Then(x => ApplyContainer(x.OverrideContainer));
		}

		protected override IPromise ContainersLoaded(GachaClientSettings clientSettings)
		{
			// The base load runs first; popups are shown before its promise settles.
			var promise = base.ContainersLoaded(clientSettings);
			ShowNewLotteries(clientSettings.Popups);
			return promise;
		}

		/// <summary>
		/// The NewLottery binding is replaced for each source id just before that id's popup is
		/// created, so after the loop it holds the last id.
		/// </summary>
		void ShowNewLotteries(IList<PopupMessage> popups)
		{
			if (popups.IsNullOrEmpty())
				return;
			foreach (var popup in popups)
			{
				foreach (var id in popup.sourceIds)
				{
					_container.RebindId<string>(LuckyHappeningKeys.NewLottery).FromInstance(id);
					LotteryStartPopup.Create();
				}
			}
		}

		/// <summary>
		/// overrideContainer.Id must already be in GachaContainers. Otherwise FindIndex gives -1,
		/// and the list assignment throws after the binding has already been replaced.
		/// </summary>
		private void ApplyContainer(GachaContainerSettings overrideContainer)
		{
			var containerIndex = GachaContainers.FindIndex(x => x.Id == overrideContainer.Id);
			_container.UnbindId<GachaContainerSettings>(LuckyHappeningKeys.LuckyContainer);
			_container.Bind<GachaContainerSettings>().WithId(LuckyHappeningKeys.LuckyContainer).FromInstance(overrideContainer);
			GachaContainers[containerIndex] = overrideContainer;
		}
	}
}
