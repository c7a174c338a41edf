/*
 * One mode tab in the buff shop. It joins a select group assigned by BuffShopModesWidget, selects
 * itself on click, and shows its highlight through SetSelection.
 */
using MVCS.Model;
using Solvovel.App.Components;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Buffs.Widgets
{
  public class BuffShopModeButton : MonoBehaviour, ISelectable
  {
    [SerializeField]
    private Button _button;

    [SerializeField]
    private GameObject _activeMode;

    [SerializeField]
    private BuffShopMode _mode;
    public SelectGroup<BuffShopModeButton> SelectGroup;

    public BuffShopMode Mode
    {
      get
      {
        return _mode;
      }
    }

    private void Awake()
    {
      // SelectGroup must be assigned before this Awake runs.
      SelectGroup.Register(this);
      _button.onClick.MapListener(() => SelectGroup.Select(this));
    }

    public void SetSelection(bool isSelected)
    {
      _activeMode.TrySetActive(isSelected);
    }
  }
}
