using UnityEngine;
using System;
using System.Collections.Generic;

using Scripts.Utils;

namespace GameUI
{
   /// <summary>
   /// Базовый класс, от которого наследуются все подэкраны в игре.
   /// </summary>
   public class BaseUIScreenPart : MonoBehaviour
   {
      /// <summary>
      /// Показать подэкран.
      /// </summary>
      public virtual void Show( Action onFinallyShowed = null )
      {
         OnShowActions();

         // OnShowActions runs before the animation. OnScreenShowed and the caller's callback run
         // only after the animation completes.
         StartShowAnimation( () =>
         {
            OnScreenShowed();
            if ( onFinallyShowed != null )
            {
               onFinallyShowed.Invoke();
            }
         } );
      }

      /// <summary>
      /// Спрятать подэкран.
      /// </summary>
      public virtual void Hide( Action onFinallyHided, bool deactivate = false )
      {
         OnHideActions();

         StartHideAnimation( () =>
         {
            OnScreenHided();
            onFinallyHided.SafeInvoke();
         }, deactivate );
      }

      /// <summary>
      /// Hides at once, without animation. Deactivate calls OnHideActions and OnScreenHided again,
      /// so overrides run twice on this path.
      /// </summary>
      public virtual void Hide()
      {
         OnHideActions();
         
         OnScreenHided();

         Deactivate();
      }

      /// <summary>
      /// Lets a screen part switch the menu to another screen.
      /// </summary>
      public static void Show( ScreensManager.Screens screen, Dictionary<string, string> payload = null )
      {
         UIScreen.Show( screen, payload );
      }

      public virtual void Activate()
      {
         gameObject.SetActive(true);
      }

      public virtual void Deactivate()
      {
         // Unity's null check. It is false for an object that is already destroyed.
         if ( this.gameObject != null )
         {
            this.gameObject.SetActive( false );
         }

         OnHideActions();

         OnScreenHided();
      }

      public virtual void Close( Action onFinallyClosed = null )
      {
         Hide();

         // The callback runs after the hide, while the object still exists. Destroy takes effect
         // at the end of the frame.
         if ( onFinallyClosed != null )
         {
            onFinallyClosed();
         }

         Destroy( gameObject );
      }


      /// <summary>
      /// Действия при показе экрана.
      /// </summary>
      public virtual void OnScreenShowed()
      {
      }

      /// <summary>
      /// Действия при скрытии экрана.
      /// </summary>
      public virtual void OnScreenHided()
      {
      }

      #region UnityMethods
      protected virtual void Start()
      {
      }

      protected virtual void Awake()
      {
      }

      protected virtual void OnDestroy()
      {
      }
      #endregion

      #region VirtualMethods

      /// <summary>
      /// Действия при вызове Show.
      /// </summary>
      protected virtual void OnShowActions()
      {

      }

      /// <summary>
      /// Запускает анимацию показа.
      /// </summary>                               
      protected virtual void StartShowAnimation( Action onFinallyShowed )
      {
         // The default has no animation, so the callback runs synchronously.
         if ( onFinallyShowed != null )
         {
            onFinallyShowed();
         }
      }

      /// <summary>
      /// Действия при вызове Hide.
      /// </summary>
      protected virtual void OnHideActions()
      {

      }
      /// <summary>
      /// Запускает анимацию сокрытия.
      /// </summary>
      protected virtual void StartHideAnimation( Action onFinallyHided, bool deactivateOnAnimationFinish )
      {
         if ( onFinallyHided != null )
         {
            onFinallyHided();
         }

         // The callback runs before deactivation, and Deactivate repeats the hide hooks.
         if ( deactivateOnAnimationFinish )
         {
            Deactivate();
         }
      }
      #endregion
   }
}
