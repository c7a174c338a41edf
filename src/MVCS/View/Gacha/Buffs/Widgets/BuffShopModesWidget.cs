/*
 * Owns the mode tabs' select group, assigns it to each button on Awake and exposes the group's
 * OnSelect signal.
 */
using Solvovel.App.Components;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Gacha.Buffs.Widgets
{
  public class BuffShopModesWidget : MonoBehaviour
  {
    [SerializeField]
    private BuffShopModeButton[] _buttons;
    private readonly SelectGroup<BuffShopModeButton> _modeSelectGroup = new SelectGroup<BuffShopModeButton>();

    public Signal<BuffShopModeButton> OnSelect
    {
      get
      {
        return _modeSelectGroup.OnSelect;
      }
    }

    private void Awake()
    {
      foreach(BuffShopModeButton button in _buttons)
        button.SelectGroup = _modeSelectGroup;
    }

    private void Start()
    {
      // Selecting the first tab in Start, after the Awake calls, gives the screen its initial
      // mode.
      _buttons[0].May(_modeSelectGroup.Select);
    }
  }
}
