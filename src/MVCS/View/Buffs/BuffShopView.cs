/*
 * Buff shop screen view. It forwards back, details, mode and filter clicks through its public
 * signals, and rebuilds a list of buff elements whenever the mediator hands it data. SetMode swaps
 * the localized title and empty-list tip and passes the mode on to the filter widget. SetCount
 * writes the active-buff total into every count label.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Buff;
using Game.Localization;
using GameUI;
using MVCS.Model;
using MVCS.View.Gacha.Buffs.Widgets;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Buffs
{
  public class BuffShopView : ScreenPartView
  {
    [SerializeField]
    private Button _backButton;

    [SerializeField]
    private Button _detailsButton;

    [SerializeField]
    private RectTransform _list;

    [SerializeField]
    private BuffShopFiltersWidget _filters;

    [SerializeField]
    private BuffShopModesWidget _modes;

    [SerializeField]
    private Text _title;

    [SerializeField]
    private Text _emptyListLbl;

    [SerializeField]
    private Text[] _activeBuffsCount;

    private const string ListItemPrefabPath = "UI/ListElements/BuffListElement";
    public readonly Signal OnBackClick = new Signal();
    public readonly Signal OnDetailsClick = new Signal();
    public readonly Signal<BuffInfo> OnBuffClick = new Signal<BuffInfo>();
    public readonly Signal<BuffShopMode> OnModeSelected = new Signal<BuffShopMode>();
    public readonly Signal<BuffShopFilter> OnFilterSelected = new Signal<BuffShopFilter>();

    protected override void OnRegister()
    {
      base.OnRegister();
      // Each of these listeners is tied to this view's lifetime through DisposeWith.
      _backButton.onClick.MapListener(OnBackClick.Dispatch).DisposeWith(this);
      _detailsButton.onClick.MapListener(OnDetailsClick.Dispatch).DisposeWith(this);
      _modes.OnSelect.MapListener(x => OnModeSelected.Dispatch(x.Mode)).DisposeWith(this);
      _filters.OnSelect.MapListener(x => OnFilterSelected.Dispatch(x.Filter)).DisposeWith(this);
    }

    public void SetData(List<BuffInfo> data)
    {
      // Old elements are removed first, so each call replaces the list rather than adding to it.
      ClearList();
      foreach(BuffInfo buff in data)
      {
        BuffListElement instance = UIUtils.InstantinateElement(ListItemPrefabPath).GetComponent<BuffListElement>();
        // Passing false keeps the prefab's local layout instead of its world position.
        instance.transform.SetParent(_list, false);
        instance.Setup(buff);
        // A per-iteration copy, so each element's click handler dispatches its own buff.
        BuffInfo locBuff = buff;
        instance.OnClick.MapListener(() => OnBuffClick.Dispatch(locBuff)).DisposeWith(this);
      }
      // The empty-list label shows only when data has no entries.
      _emptyListLbl.TrySetActive(data.Count <= 0);
    }

    public void SetCount(int count)
    {
      foreach(Text countLabel in _activeBuffsCount)
      {
        countLabel.text = count.ToString();
      }
    }

    public void SetMode(BuffShopMode mode)
    {
      // These defaults apply to any mode without a case. Active changes only the tip, and Battle,
      // Defence and Farm change only the title.
      string title = "buffs/shop/subtitle1";
      string tips = "buffs/shop/noBuffsTips";
      switch(mode)
      {
        case BuffShopMode.Active:
          tips = "buffs/shop/activeTips";
          break;
        case BuffShopMode.Battle:
          title = "buffs/shop/subtitle2";
          break;
        case BuffShopMode.Defence:
          title = "buffs/shop/subtitle3";
          break;
        case BuffShopMode.Farm:
          title = "buffs/shop/subtitle4";
          break;
      }
      _title.TrySetText(Localization.GetText(title, true));
      _emptyListLbl.TrySetText(Localization.GetText(tips, true));
      _filters.SetMode(mode);
    }

    private void ClearList()
    {
      // Enumerating a RectTransform visits its direct children.
      foreach(RectTransform element in _list)
        Destroy(element.gameObject);
    }
  }
}
