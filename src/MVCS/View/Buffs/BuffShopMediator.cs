/*
 * Drives the buff shop screen. It turns clicks from BuffShopView into mode, filter and popup
 * actions, and refills the view's list whenever IBuffShopService reports a status change, whether
 * it succeeded or failed. The current mode and filter are kept here and read by CurrentData, which
 * picks either the service's active buffs or a filtered shop list. OnRegister wires all of this
 * up. OnRemove undoes its service subscriptions, drops the chosen-buff binding and turns
 * multi-touch back on.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Buff;
using Definitions;
using Game.Core;
using MVCS.Model;
using MVCS.Services;
using Solvovel.App.MVCS.Installer;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.View.Buffs
{
  public class BuffShopMediator : IMediator
  {
    [Inject(Id = MVCSInstallerKeys.ContextContainer)]
    private DiContainer _container;

    [Inject]
    private BuffShopView _view;

    [Inject]
    private IBuffShopService _service;

    [Inject]
    private IScreenManager _screenManager;

    /// <summary>
    /// Starts at the enum's default value until a mode button is picked.
    /// </summary>
    private BuffShopMode _currentMode;
    private BuffShopFilter _currentFilter = BuffShopFilter.All;
    /// <summary>
    /// Maps ids of the form Mode_Filter to the duration ranges that CurrentData filters by.
    /// </summary>
    private readonly BuffDurationRangesDefinition _def = BuffDurationRangesDefinition.Create();

    public void OnRegister()
    {
      _view.OnBackClick.MapListener(BackClickHandler).DisposeWith(_view);
      _view.OnDetailsClick.MapListener(DetailsClickHandler).DisposeWith(_view);
      _view.OnBuffClick.MapListener<BuffInfo>(BuffClickHandler).DisposeWith(_view);
      _view.OnModeSelected.MapListener<BuffShopMode>(ModeClickHandler).DisposeWith(_view);
      _view.OnFilterSelected.MapListener<BuffShopFilter>(FilterClickHandler).DisposeWith(_view);
      _service.OnStatusUpdated += StatusUpdated;
      _service.OnStatusFailed += StatusUpdated;
      // Multi-touch stays off while this screen is registered; OnRemove turns it back on.
      Input.multiTouchEnabled = false;
    }

    public void OnRemove()
    {
      _service.OnStatusUpdated -= StatusUpdated;
      _service.OnStatusFailed -= StatusUpdated;
      _container.UnbindId<BuffInfo>("ChoosenBuffId");
      _view.DisposeBy();
      Input.multiTouchEnabled = true;
    }

    private void StatusUpdated()
    {
      _view.SetData(CurrentData());
      _view.SetCount(_service.ActiveBuffs.Count);
    }

    private void BackClickHandler()
    {
      _screenManager.ShowPreviousScreen(true);
    }

    private void ModeClickHandler(BuffShopMode mode)
    {
      _currentMode = mode;
      _view.SetMode(_currentMode);
      // Switching mode resets the filter to All and redraws the list for the new mode.
      FilterClickHandler(BuffShopFilter.All);
    }

    private void FilterClickHandler(BuffShopFilter filter)
    {
      _currentFilter = filter;
      _view.SetData(CurrentData());
    }

    private void DetailsClickHandler()
    {
      BuffShopDetailsPopupView.Create();
    }

    private void BuffClickHandler(BuffInfo info)
    {
      // The binding is replaced before the popup is created, so anything that resolves
      // ChoosenBuffId while the popup is built gets this buff.
      _container
        .RebindId<BuffInfo>("ChoosenBuffId")
        .FromInstance(info);
      BuffInfoPopupView.Create();
    }

    private List<BuffInfo> CurrentData()
    {
      // Active mode ignores the filter and lists the service's active buffs sorted by elapsed
      // time, smallest first.
      if(_currentMode == BuffShopMode.Active)
      {
        List<BuffInfo> activeBuffs = _service.ActiveBuffs;
        activeBuffs.Sort((x, y) => x.GetElapsedTimeInSeconds().CompareTo(y.GetElapsedTimeInSeconds()));
        return activeBuffs;
      }

      if(_currentFilter == BuffShopFilter.All)
      {
        BuffShopMode currMode = _currentMode;
        return _service.FindAll(x => x.Type.Equals(currMode.ToString()) && x.ShowInShop);
      }

      // Builds the range key from the two enum names, so mode Battle with a filter F gives the key
      // Battle_F.
      string id = string.Format("{0}_{1}", _currentMode, _currentFilter);
      Range<long> range = _def.GetRangeById(id);
      string mode = _currentMode.ToString();
      // Duration is divided by 1000 before the range check. Only entries of the current mode that
      // are flagged ShowInShop pass.
      return _service.FindAll(x => x.Type.Equals(mode) && range.Contains(x.Duration/1000) && x.ShowInShop);
    }
  }
}
