/*
 * Mediates the battle chest screen. On register it wires the back and reward-detail signals and
 * requests chest status from IBattleChestService. A successful reply fills the chest list using
 * the service's Honor and then sets the league widget. A failure shows a no-connection popup,
 * which leaves the screen through Exit.
 */
using BattleMechs.Client.Message.Chest;
using GameUI;
using MVCS.Services;
using MVCS.Services.Chests;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UI.Popups;
using Zenject;

namespace MVCS.View.Chest.Battle
{
  public class BattleChestMediator : IMediator
  {
    [Inject]
    private BattleChestView _view;

    [Inject]
    private IScreenManager _screenManager;

    [Inject]
    private IBattleChestService _chestService;

    public void OnRegister()
    {
      _view.OnBack.MapListener(Exit).DisposeWith(_view);
      _view.OnOpenChestRewardDetails.MapListener<BattleChestInfoMessageWrapper>(OpenChestRewardDetails).DisposeWith(_view);
      _chestService.RequestStatusAdaptedForGarage().Done(OnGetChestStatusSucceed, OnGetChestStatusError);
    }

    public void OnRemove()
    {
      // Disposes the listeners that OnRegister tied to the view.
      _view.DisposeBy();
    }

    private void ApplyLeagueData(BattleChestStatusMessage chestStatus)
    {
      _view.SetLeagueData(chestStatus.Division);
    }

    private void Exit()
    {
      _screenManager.ShowPreviousScreen(true);
    }

    private void OpenChestRewardDetails(BattleChestInfoMessageWrapper chestReward)
    {
      // Contents are sorted before they reach the details popup.
      ChestRewardSortingHelper.SortReward(chestReward.ChestInfo.Contents);
      ChestRewardDetailsPopup.CreateBattleChestDetails(chestReward.ChestInfo.LeagueType, chestReward.ChestInfo.Contents);
    }

    private void OnGetChestStatusSucceed(BattleChestStatusMessage chestStatus)
    {
      _view.SetChestsData(chestStatus, _chestService.Honor);
      ApplyLeagueData(chestStatus);
    }

    private void OnGetChestStatusError(System.Exception exception)
    {
      // The exception is not inspected; every failure is shown as a lost connection.
      ErrorPopup.CreateNoConnection(Exit);
    }
  }
}
