/*
 * Battle chest screen view. It localizes its header and hint, has the data group build chest
 * items, and fills the honor reward container and page switchers once the mediator passes in chest
 * status. Child widgets are looked up by key on every property access. SetChestsData and
 * SetOnCurrentElement share the honor wrapper's cursor, so the fallback in SetChestsData decides
 * which addition the centering step sees. Centering waits until the end of the frame.
 */
using System;
using System.Collections;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using Game.Localization;
using GameUI;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Battle
{
  public class BattleChestView : ScreenPartView
  {
    [SerializeField]
    private LeagueIconCollection _colors;

    [HideInInspector]
    public readonly Signal OnBack = new Signal();
    [HideInInspector]
    public readonly Signal<BattleChestInfoMessageWrapper> OnOpenChestRewardDetails = new Signal<BattleChestInfoMessageWrapper>();

    private const string YourLeagueKey = "regular_chests/your_league";
    private const string BattleChestTitleKey = "battle_chests/title";
    private const string BattleChestHint = "battle_chests/hint_text";

    private Text HeaderText
    {
      get
      {
        return _.GetComponent<Text>("#header");
      }
    }

    private Text TooltipText
    {
      get
      {
        return _.GetComponent<Text>("#helpText");
      }
    }

    private ButtonLinks BackButton
    {
      get
      {
        return _.RequireLinks<ButtonLinks>("#backButton");
      }
    }

    private LeagueDescriptionWidget LeagueInfo
    {
      get
      {
        return _.GetComponent<LeagueDescriptionWidget>("#leagueWidget");
      }
    }

    /// <summary>
    /// Uses the same key as ScrollRect, which the page switchers are given.
    /// </summary>
    private BattleChestContainerDataGroup ChestContainerDataGroup
    {
      get
      {
        return _.RequireLinks<BattleChestContainerDataGroup>("#chestDataGroup");
      }
    }

    private ScrollRect ScrollRect
    {
      get
      {
        return _.GetComponent<ScrollRect>("#chestDataGroup");
      }
    }

    private HorizontalScrollrectPageSwitcher PageSwitcherLeft
    {
      get
      {
        return _.GetComponent<HorizontalScrollrectPageSwitcher>("#leftArrow");
      }
    }

    private HorizontalScrollrectPageSwitcher PageSwitcherRight
    {
      get
      {
        return _.GetComponent<HorizontalScrollrectPageSwitcher>("#rightArrow");
      }
    }

    private HonorRewardContainerWidget HonorRewardContainer
    {
      get
      {
        return _.GetComponent<HonorRewardContainerWidget>("#honorRewardContainerWidget");
      }
    }

    protected override void OnRegister()
    {
      base.OnRegister();
      HeaderText.text = Localization.Localize(BattleChestTitleKey, false);
      TooltipText.text = Localization.Localize(BattleChestHint, false);
      // The league widget stays hidden until SetLeagueData receives a division.
      LeagueInfo.gameObject.SetActive(false);
      BackButton.OnClick.MapListener(OnBack.Dispatch).DisposeWith(this);
      ChestContainerDataGroup.SetupItem(SetupChestItem);
    }

    /// <summary>
    /// Runs for each chest item the data group sets up. The item's detail signal is forwarded
    /// through OnOpenChestRewardDetails, and the item's lifetime is tied to this view.
    /// </summary>
    private void SetupChestItem(BattleChestContainerItemRenderer item)
    {
      item.OnOpenRewardDetails.MapListener(OnOpenChestRewardDetails.Dispatch).DisposeWith(this);
      item.SetLeagueColorCollection(_colors);
      item.DisposeWith(this);
    }

    public void SetChestsData(BattleChestStatusMessage chestsStatus, BattleChestHonorWrapper honor)
    {
      // If there is no current addition, the cursor is advanced once. This also changes what
      // SetOnCurrentElement reads afterwards.
      HonorAddition honorAddition = honor.TryGetCurrentAddition() ?? honor.TryGetNextAddition();
      ChestContainerDataGroup.SetData(BattleChestRewardMessageAdapter.Adapt(chestsStatus, honorAddition, true));
      foreach(BattleHonorRewardInfo battleHonorRewardInfo in chestsStatus.HonorRewards)
        HonorRewardContainer.AddReward(battleHonorRewardInfo);

      SetOnCurrentElement(chestsStatus, honor);
      // Both arrows get one page per chest.
      PageSwitcherLeft.SetPageCount(chestsStatus.BattleChestInfoMessages.Count, ScrollRect);
      PageSwitcherRight.SetPageCount(chestsStatus.BattleChestInfoMessages.Count, ScrollRect);
    }

    private void SetOnCurrentElement(BattleChestStatusMessage chestsStatus, BattleChestHonorWrapper honor)
    {
      HonorAddition honorAddition = honor.TryGetCurrentAddition();
      // Without a current addition, no centering is done.
      if(honorAddition == null)
        return;
      // Centers on the first chest whose threshold is above FromHonor. With thresholds 100, 250
      // and 500, FromHonor 250 gives index 2; FromHonor 600 finds no match, so -1 is clamped to 0.
      int centerOn = chestsStatus.BattleChestInfoMessages.FindIndex(x => x.RequiredHonor > honorAddition.FromHonor);
      StartCoroutine(ExecuteAtNextFrame(centerOn < 0 ? 0 : centerOn));
    }

    private IEnumerator ExecuteAtNextFrame(int centerOn)
    {
      // Waiting for the end of the frame lets the items set in SetChestsData exist before the
      // group centers on one.
      yield return new WaitForEndOfFrame();
      ChestContainerDataGroup.CenterOn(centerOn);
    }

    public void SetLeagueData(IdWithLong division)
    {
      if(division != null)
      {
        // The division value is cast to int and passed as both division arguments; the league id
        // also selects the color.
        int divisionId = (int)division.value;
        LeagueInfo.gameObject.SetActive(true);
        LeagueInfo.SetLeague(division.id, divisionId, divisionId, _colors.GetColor(division.id));
        LeagueInfo.SetHeader(Localization.Localize(YourLeagueKey, false));
      }
      else
      {
        // A null division hides the league widget.
        LeagueInfo.gameObject.SetActive(false);
      }
    }
  }
}
