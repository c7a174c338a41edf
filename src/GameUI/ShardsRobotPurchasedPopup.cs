/*
 * Announces a robot obtained through shards. Create stores the entity class id, and Start sets
 * that entity's icon and localized name.
 */
using System;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
  public class ShardsRobotPurchasedPopup : Window
  {
      private const string PopupPrefabPath = "UI/Popups/Shards/ShardsRobotPurchasedPopup";

      [SerializeField]
      private Image _entityImage;

      [SerializeField]
      private Text _entityName;

      private string _entityClassId;

      public static ShardsRobotPurchasedPopup Create(string entityClassId)
      {
          var popup = UIUtils.InstantinateElement(PopupPrefabPath);
          var popupComponent = popup.GetComponent<ShardsRobotPurchasedPopup>();
          popupComponent.Setup(entityClassId);
          return popupComponent;
      }

      public void Setup(string entityClassId)
      {
          _entityClassId = entityClassId;
      }

      /// <summary>
      /// Uses += so several close callbacks can be added; each one goes into the window's
      /// _onClosePopup delegate.
      /// </summary>
      public void SetOnClose(Action onClose)
      {
          _onClosePopup += onClose;
      }

      public override void Start()
      {
          base.Start();
          // Setup must have run before Start, or the icon and name are looked up with a null id.
          ChangeIconById.Change(_entityClassId, _entityImage.gameObject);
          _entityName.text = LocalizationUtils.GetLocalizedName(_entityClassId);
      }
  }
}
