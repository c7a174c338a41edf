/*
 * Base view for screen parts that have a mediator. On Awake it roots its LinkNode at its own
 * transform and registers with an IMediationBinder; on destroy it disposes what is tied to it and
 * unregisters. If injection did not supply the binder, it searches the scene's Contexts and
 * injects itself from the first one that binds IMediationBinder. Showing dispatches the OnShow
 * signal before the show animation starts.
 */
using Solvovel.App.Components.Links;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using strange.extensions.signal.impl;
using UnityEngine;
using Zenject;

namespace GameUI
{
   /// <inheritdoc />
   /// <summary>
   /// Базовый компонент представления для подэкранов.
   /// </summary>
   /// <remarks>
   /// Следует использовать только в том случае, если у подэкрана есть 
   /// Mediator.
   /// </remarks>
   public class ScreenPartView : BaseUIScreenPart, IView
   {
      [Inject]
      private IMediationBinder _mediationBinder;

      /// <summary>
      /// Resolves named links relative to this object. The Get and Require helpers below delegate
      /// to it and depend on the root that OnRegister sets.
      /// </summary>
      protected LinkNode _ = new LinkNode();

      [HideInInspector]
      public readonly Signal OnShow = new Signal();

      #region IMonoBehaviourMethods

      protected override void Awake()
      {
         base.Awake();

         OnRegister();

         // OnRegister runs first, so links are already rooted when the mediator is added.
         InitializeMediator();
      }

      protected override void OnDestroy()
      {
         base.OnDestroy();

         OnRemove();
      }

      #endregion

      #region Links

      /// <summary>
      /// The key of the view's own object among its links.
      /// </summary>
      protected static string RootKey { get { return LinkNode.RootKey; } }

      protected GameObject GetGameObject(string reference)
      {
         return _.GetGameObject(reference);
      }

      protected T GetComponent<T>(string reference) where T : Component
      {
         return _.GetComponent<T>(reference);
      }

      protected T RequireComponent<T>(string reference) where T : Component
      {
         return _.RequireComponent<T>(reference);
      }

      protected T RequireLinks<T>(string reference) where T : LinkNode, new()
      {
         return _.RequireLinks<T>(reference);
      }

      #endregion

      #region Privates

      protected virtual void OnRegister()
      {
         _.SetRoot(gameObject.transform);
      }

      private void InitializeMediator()
      {
         if (_mediationBinder == null)
         {
            // Runs only when nothing has injected the binder yet.
            SearchForContext();
         }
         if (_mediationBinder != null)
         {
            _mediationBinder.OnAdded(this);
         }
      }

      private void SearchForContext()
      {
         var allContexts = FindObjectsOfType<Context>();
         foreach (var c in allContexts)
         {
            var bindingExist = c.Container.HasBinding<IMediationBinder>();
            if (bindingExist)
            {
               c.Container.Inject(this);
               // The search stops at the first context that has the binding. If no context has it,
               // the binder stays null and no mediator is added.
               break;
            }
         }
      }

      protected virtual void OnRemove()
      {
         DisposeSyntax.DisposeBy(this);
         
         if (_mediationBinder != null)
         {
            _mediationBinder.OnRemoved(this);
         }
      }

      protected override void OnShowActions()
      {
         base.OnShowActions();
         // This is called from OnShowActions, so the signal fires before StartShowAnimation and
         // before OnScreenShowed.
         OnShow.Dispatch();
      }

      #endregion
   }
}
