/*
 * Feeds the hangar lottery carousel with the containers of the active lottery happening. On
 * register it listens for banner selection and player level-up, then refreshes once. A refresh
 * hides the view and loads containers from the happening when forced or when none are cached. It
 * then shows only containers flagged for the carousel and inside their time window. Selecting a
 * banner records its id as last viewed and opens the lottery list.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha;
using MVCS.Controller;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using MVCS.Services.Player;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using Zenject;
using Happening = MVCS.Services.Happenings.LuckyHappening;

namespace GameUI.Hangar.LotteryBanners {
  public class LotteryBannerMediator : IMediator {
    [Inject] private LotteryBannerView _view;
    [Inject] private IHappeningService _happeningService;
    [Inject] private ShowLotteryListSignal _showLotteryList;
    [Inject] private PlayerService.LevelUp _onPlayerLevelUp;
    [Inject] private UpdateLastViewedLotterySignal _updateLastViewedLottery;

    public void OnRegister() {
      _view.OnContainerSelect
          .MapListener(ShowLotteryHandler)
          .DisposeWith(_view);

      _onPlayerLevelUp
          .MapListener(() => UpdateView(true))
          .DisposeWith(_view);

      UpdateView();
    }

    private void UpdateView(bool forceReload = false) {
      var happening = _happeningService.GetActiveHappeningByPreset<Happening>(HappeningPreset.Type.Lottery);

      // The view stays hidden until containers arrive, and UpdateContainers shows it again only if
      // any survive filtering; with no active lottery happening it stays hidden.
      _view.SetVisible(false);
      if (happening != null) {
        LoadOrUpdateContainers(happening, forceReload);
      }
    }

    private void LoadOrUpdateContainers(Happening happening, bool force) {
      // Level-up passes force, so containers are reloaded even when some are already cached.
      var doLoad = force || happening.GachaContainers.IsNullOrEmpty();

      if (doLoad) {
        happening
            .LoadGachaContainers()
            .CancelWith(_view)
            .Done(ContainersUpdated);
      } else {
        ContainersUpdated();
      }
    }

    private void ContainersUpdated() {
      // The happening is looked up again because the load may complete later; if it is no longer
      // active, nothing is updated.
      var happening = _happeningService.GetActiveHappeningByPreset<Happening>(HappeningPreset.Type.Lottery);
      happening.May(UpdateContainers);
    }

    private void UpdateContainers(Happening happening) {
      IList<GachaContainerSettings> availableContainers = GetAvailableContainers(happening);

      var hasContainers = availableContainers.Count > 0;
      // An empty list becomes null so May skips SetContainers, leaving the previous banners in
      // place while the view is hidden.
      availableContainers = hasContainers ? availableContainers : null;
      _view.SetVisible(hasContainers);

      availableContainers.May(_view.SetContainers);
    }

    private IList<GachaContainerSettings> GetAvailableContainers(Happening happening) {
      var availableContainers = happening.GachaContainers.Filter(IsValidContainer);
      // When the happening has containers but none pass the filter, a single null entry is added,
      // and the renderer draws null as its default banner. Example: 3 containers, all expired,
      // give [null], so one banner still shows.
      var defaultContainerFallback = availableContainers.Count == 0 && happening.GachaContainers.Count > 0;
      if (defaultContainerFallback) {
        availableContainers.Add(null);
      }

      return availableContainers;
    }

    private bool IsValidContainer(GachaContainerSettings container) {
      var currentTime = ServerTimeUtils.currentServerTime;

      // Both time bounds are inclusive and are compared against the current server time.
      return container.ShowInCarousel &&
             container.FromTime <= currentTime &&
             container.ToTime >= currentTime;
    }

    private void ShowLotteryHandler(GachaContainerSettings selectedContainer) {
      // The default null banner has no container to take an id from, so an empty string is
      // dispatched instead.
      _updateLastViewedLottery.Dispatch(selectedContainer.May(x => x.Id) ?? string.Empty);
      _showLotteryList.Dispatch();
    }

    public void OnRemove() {
      _view.DisposeBy();
    }
  }
}
