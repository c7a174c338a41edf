/*
 * Owns the filter tabs' select group, hands it to each button on Awake and exposes the group's
 * OnSelect signal. SetMode relabels every tab for the given mode and then selects the All tab.
 */
using System;
using MVCS.Model;
using Solvovel.App.Components;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Gacha.Buffs.Widgets
{
  public class BuffShopFiltersWidget : MonoBehaviour
  {
    [SerializeField]
    private BuffShopFilterButton[] _buttons;
    private readonly SelectGroup<BuffShopFilterButton> _filterSelectGroup = new SelectGroup<BuffShopFilterButton>();

    public Signal<BuffShopFilterButton> OnSelect
    {
      get
      {
        return _filterSelectGroup.OnSelect;
      }
    }

    private void Awake()
    {
      foreach(BuffShopFilterButton button in _buttons)
        button.SelectGroup = _filterSelectGroup;
    }

    public void SetMode(BuffShopMode mode)
    {
      foreach(BuffShopFilterButton filter in _buttons)
        filter.SetMode(mode);
      // Array.Find gives null when no tab has the All filter.
      Array.Find(_buttons, x => x.Filter == BuffShopFilter.All).May(_filterSelectGroup.Select);
    }
  }
}
