/*
 * Attaches a dialog to a parent Window and runs its show and hide cycle. It posts a
 * DialogStateUpdatedMessage to MailMessenger when the window is set (CREATED), when the dialog is
 * shown (SHOWN) and when it is destroyed (DESTROYED). SetParentWindow must run before Show or
 * Hide, because both read ParentWindow. Show can wrap the window in a full-screen transparent
 * background button that forwards taps to the dialog manager, and Hide and OnDestroy remove that
 * wrapper again.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Core;
using Game.Mail;

namespace GameUI
{
   //Поведение диалоговых окон.
   public class DialogBehaviour : MonoBehaviour
   {
      public bool HideOnBGClick;
      public ResourcePanelSettingsBase ResourceSettings;
      public bool AutoCreateBackground = true;

      private GameObject _background;


      protected Window _window;

      public virtual void OnDestroy()
      {
         if ( _background != null )
         {
            Destroy( _background );
            _background = null;
         }
         MailMessenger.AddMessageToInbox( new DialogStateUpdatedMessage( this, DialogStateUpdatedMessage.DialogState.DESTROYED ) );   
      }

      public virtual void Show()
      {

         MenuContext.CoreGameUI.HideLoadingSplash();
         
         // The loading splash is already hidden at this point. If the core UI is absent, the
         // dialog destroys itself instead of showing.
         if(!MenuContext.CoreGameUI.IsPresent)
         {
            Destroy(gameObject);
            return;
         }
         

         // Only an inactive window is activated and receives OnShow, so a repeated Show does not
         // call OnShow again.
         if ( !ParentWindow.gameObject.activeSelf )
         {
            ParentWindow.gameObject.SetActive( true );
            ParentWindow.OnShow();
         }

         // The null check stops a second Show from wrapping the window in another background.
         if ( AutoCreateBackground && _background == null)
         {
            // The window's sibling index is saved before reparenting, so the background can take
            // the window's place in the draw order at the end of this block.
            int index = ParentWindow.transform.GetSiblingIndex();

            _background = new GameObject( "BG_" + ParentWindow.name );
            Image image = _background.AddComponent<Image>();
            // The image is fully transparent but is a raycast target, so it catches taps outside
            // the window without being visible.
            image.color = new Color( 0, 0, 0, 0 );
            image.raycastTarget = true;
            image.transform.SetParent( ParentWindow.transform.parent, false );

            Button button = _background.AddComponent<Button>();
            button.image = image;
            button.onClick.AddListener( OnBackgroundClick );
            RectTransform rt = image.transform as RectTransform;
            // Anchors from 0 to 1 with a zero sizeDelta stretch the background over its whole
            // parent.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector3.zero;

            image.transform.localPosition = Vector3.zero;
            image.transform.localRotation = Quaternion.identity;
            image.transform.localScale = Vector3.one;

            // The window becomes a child of the background, so the background is drawn behind it.
            ParentWindow.transform.SetParent( image.transform, false );
            image.transform.SetSiblingIndex( index );
         }

         MailMessenger.AddMessageToInbox( new DialogStateUpdatedMessage( this, DialogStateUpdatedMessage.DialogState.SHOWN ) );   
         ParentWindow.OnStateUpdateToShown();

      }

      public virtual void Hide()
      {
         if ( ParentWindow.gameObject.activeSelf )
         {
            ParentWindow.gameObject.SetActive( false );
            ParentWindow.OnHide();
            if ( _background != null )
            {
               // The window is moved back under the background's parent before the background is
               // destroyed, because destroying a GameObject also destroys its children.
               ParentWindow.transform.parent = _background.transform.parent;
               Destroy( _background );
               _background = null;
            }

         }
      }

      public Window ParentWindow
      {
         get { return _window; }
      }

      public virtual void SetParentWindow( Window wnd )
      {
         _window = wnd;
         transform.SetParent( wnd.transform );
         // The window starts inactive, so the first Show goes through the activation branch and
         // calls OnShow.
         _window.gameObject.SetActive( false );
         _window.SetAllowBGHide( HideOnBGClick );
         MailMessenger.AddMessageToInbox( new DialogStateUpdatedMessage( this, DialogStateUpdatedMessage.DialogState.CREATED ) );
      }

      protected virtual void OnBackgroundClick()
      {
         MenuContext.CoreGameUI.UIRoot.DialogManager.OnBackgroundClick();
      }
   }
}
