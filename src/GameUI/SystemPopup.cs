/*
 * A dialog that shows itself as soon as it is given a window. If the UI/EmptyCanvas resource
 * loads, the window is moved onto a new instance of that canvas at the scene root. Taps on the
 * background are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Core;
using Game.Localization;

namespace GameUI
{
   public class SystemPopup : DialogBehaviour
   {
      protected GameObject _emptyPopupCanvasInstance = null;
      private const string EmptyCanvas = "UI/EmptyCanvas";

      /// <summary>
      /// Base is not called, so only the canvas instance is destroyed here; the DESTROYED message
      /// and background cleanup of DialogBehaviour do not run.
      /// </summary>
      public override void OnDestroy()
      {
         if (_emptyPopupCanvasInstance != null)
         Destroy(_emptyPopupCanvasInstance);
      }

      /// <summary>
      /// Unlike the base, this does not deactivate the window, set background hiding or send
      /// CREATED.
      /// </summary>
      public override void SetParentWindow(Window wnd)
      {
         _window = wnd;
         transform.SetParent (wnd.transform);
         GameObject emptyPopupCanvas = (GameObject)Resources.Load(EmptyCanvas);
         if (emptyPopupCanvas != null)
         {
            _emptyPopupCanvasInstance = Instantiate(emptyPopupCanvas);
            _emptyPopupCanvasInstance.transform.SetParent(null, false);
            // Places the canvas last among the root objects.
            _emptyPopupCanvasInstance.transform.SetAsLastSibling();
            ParentWindow.transform.SetParent(_emptyPopupCanvasInstance.transform, false);
         }
         Show();
      }

      protected override void OnBackgroundClick()
      {
         // Тапы по фону запрещены для SystemPopup
      }
   }
}
