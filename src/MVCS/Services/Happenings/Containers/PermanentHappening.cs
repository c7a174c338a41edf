/*
 * Wraps one gacha-style happening. It loads the happening's containers and bonus settings from the
 * gacha API, opens containers, and keeps the local list in step with what the server returns.
 * Opening a container applies the reply in a fixed order: swap in any overridden container, update
 * video-ad state, credit the wallet, then store the new bonus settings. Any request failure
 * invalidates the happening and dispatches RequireFetchHappenings so the happening list gets
 * refetched. The load and open paths rethrow the error so callers still see the rejection.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Game.Core;
using MVCS.Services.Player;
using Solvovel.App.Utils.Extensions;
using RSG;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;
namespace MVCS.Services.Happenings.Containers
{
    public class PermanentHappening : Happening, IApplyCurrency
    {
        /// <summary>
        /// Dispatched on request errors, and by RequireUpdateHappenings, to ask for the happening
        /// list to be refetched.
        /// </summary>
        [Inject]
        private RequireFetchHappenings _onRequireFetchHappenings;
        [Inject]
        protected IGachaResource _api;
        /// <summary>
        /// Replaced wholesale on each load; OpenContainer may replace single entries in place,
        /// keeping their positions.
        /// </summary>
        public readonly List<GachaContainerSettings> GachaContainers = new List<GachaContainerSettings>();
        public PermaGachaBonusSettings BonusSettings { get; private set; }
        [Obsolete("Use [GachaContainerSettings.OpenPrice] for particular gacha container")]
        public Price.CurrencyType CurrencyId => GachaContainers.Find(x => x.OpenPrice.value > 0).May(x => Price.CurrencyType.Generic(x.OpenPrice.id));
        public IPromise<AllRewardMessage> GetRewardHistory() => _api.GetRewardHistory().Catch(RequestErrorHandler);

        public IPromise LoadGachaContainers() => _api.GetGachas(_gachaEventSettings.GachaPresetType)
                                                     .Catch(HandleRequestErrorAndRethrow)
                                                     .Then(x => ContainersLoaded(x));
        /// <summary>
        /// Returns a promise so overrides can chain more work after loading; this version clears
        /// the list, refills it and resolves at once.
        /// </summary>
        protected virtual IPromise ContainersLoaded(GachaClientSettings clientSettings) {
            BonusSettings = clientSettings.PermaGachaBonusSettings;
            GachaContainers.Clear();
            GachaContainers.AddRange(clientSettings.Gachas);
            return Promise.Resolved();
        }
        public IPromise<PlayerRewardMessage> OpenContainer(int count, string chestType, VideoAdWatchedMessage videoAd = null) {
            // The first container whose ChestType matches supplies the Id sent to the server.
            var container = GachaContainers.Find(x => x.ChestType == chestType);
            return _api.OpenGachaContainer(new GachaOpenMessage {
                PresetType = _gachaEventSettings.GachaPresetType, 
                Count = count, 
                ContainerId = container.Id, 
                VideoAd = videoAd
            })
             .Catch(HandleRequestErrorAndRethrow)
             .Then(x => ApplyContainer(x.OverrideContainer))
             .Then(x => MenuContext.VideoAdStateService.Apply(x.OverrideContainer))
             .Then(x => MenuContext.Wallet.Apply(x))
             .Then(x => { BonusSettings = x.permaGachaBonusSettings; });
        }
        protected void RequestErrorHandler(Exception e) {
            InvalidateAndUpdateHappenings();
        }
        private void HandleRequestErrorAndRethrow(Exception e) {
            RequestErrorHandler(e);
            throw e;
        }
        private void InvalidateAndUpdateHappenings() {
            Invalidate();
            _onRequireFetchHappenings.Dispatch();
        }
        /// <summary>
        /// Only asks for a refetch; unlike the error path, it does not invalidate this happening.
        /// </summary>
        public void RequireUpdateHappenings() {
            _onRequireFetchHappenings.Dispatch();
        }
        public virtual bool IsSatisfiableCurrency(Price.CurrencyType currency) {
            return currency == CurrencyId;
        }
        /// <summary>
        /// A null override means the server left the container list unchanged; otherwise the entry
        /// with the same Id is replaced in place.
        /// </summary>
        private void ApplyContainer(GachaContainerSettings overrideContainer) {
            if (overrideContainer == null) {
                return;
            }
            var indexOfContainer = GachaContainers.FindIndex(x => x.Id == overrideContainer.Id);
            GachaContainers[indexOfContainer] = overrideContainer;
        }
    }
}
