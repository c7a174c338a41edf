/*
 * One filter tab in the buff shop. It joins the shared select group on Awake, shows its highlight
 * through SetSelection, and on SetMode relabels itself from the settings entry for that mode. A
 * duration label wins over a localized key, and a tab with neither is hidden.
 */
using System;
using Game.Localization;
using MVCS.Model;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Buffs.Widgets
{
  public class BuffShopFilterButton : MonoBehaviour, ISelectable
  {
    [SerializeField]
    private Text[] _labels;

    [SerializeField]
    private Button _button;

    [SerializeField]
    private GameObject _activeMode;

    [SerializeField]
    private BuffShopFilter _filter;

    [SerializeField]
    private BuffShopFilterButton.BuffShopFilterSettings[] _settings;
    public SelectGroup<BuffShopFilterButton> SelectGroup;

    public BuffShopFilter Filter
    {
      get
      {
        return _filter;
      }
    }

    private void Awake()
    {
      // SelectGroup must already be set here; BuffShopFiltersWidget assigns it in its own Awake.
      SelectGroup.Register(this);
      _button.onClick.MapListener(() => SelectGroup.Select(this));
    }

    public void SetSelection(bool isSelected)
    {
      _activeMode.TrySetActive(isSelected);
    }

    public void SetMode(BuffShopMode mode)
    {
      // -1 and an empty title mean no settings entry matched; only the first matching entry is
      // used.
      int duration = -1;
      string title = string.Empty;
      foreach(BuffShopFilterButton.BuffShopFilterSettings setting in _settings)
      {
        if(setting.Mode != mode)
          continue;
        duration = setting.Duration;
        title = setting.Key;
        break;
      }
      foreach(Text label in _labels)
      {
        // Duration is in minutes, so a value of 30 becomes 1800 seconds for the promo string.
        string labelText = duration > 0 ? UIUtils.GetPromoStringForSeconds(duration * 60f) : Localization.GetText(title, true);
        label.TrySetText(labelText);
        // The active state is set inside the label loop, so a button with no labels keeps its
        // current visibility.
        gameObject.TrySetActive(duration > 0 || !string.IsNullOrEmpty(title));
      }
    }

    [Serializable]
    public class BuffShopFilterSettings
    {
      public BuffShopMode Mode;
      public string Key;
      /// <summary>
      /// A value of zero or below makes the button show Key instead of a duration.
      /// </summary>
      public int Duration = -1;
    }
  }
}
