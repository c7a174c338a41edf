/*
 * Data group of lottery banner renderers; ItemWidth reports the width of _initialView's
 * RectTransform, which the carousel divides its scroll offset by.
 */
using BattleMechs.Client.Message.Gacha;
using Solvovel.App.Components.Links.DataGroup;
using UnityEngine;

namespace GameUI.Hangar.LotteryBanners {
  public class LotteryBanerDataGroup : DataGroup<GachaContainerSettings, LotteryBannerRenderer> {
    public float ItemWidth {
      get { return ((RectTransform) _initialView.transform).sizeDelta.x; }
    }
  }
}
