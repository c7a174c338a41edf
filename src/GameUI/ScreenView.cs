/*
 * Screen counterpart of ScreenPartView. It uses the same link rooting, mediator registration and
 * context-search fallback on Awake, and the same disposal and unregistering on destroy. It adds an
 * OnShown signal that is chained onto the callback passed to Show.
 */
using System;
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
   /// Базовый компонент представления для экранов.
   /// </summary>
   /// <remarks>
   /// Следует использовать только в том случае, если у экрана есть 
   /// Mediator.
   /// </remarks>
   public class ScreenView : UIScreen, IView
   {
      [Inject]
      private IMediationBinder _mediationBinder;

      public readonly Signal OnShown = new Signal();

      protected LinkNode _ = new LinkNode();

      public override void Show(Action onFinallyShowed)
      {
         // Delegate combination also works when onFinallyShowed is null, in which case only the
         // dispatch is passed on. Otherwise the dispatch runs after the caller's callback.
         onFinallyShowed += OnShown.Dispatch;
         base.Show(onFinallyShowed);
      }

      #region IMonoBehaviourMethods

      protected override void Awake()
      {
         base.Awake();

         OnRegister();

         // Links are rooted before the mediator is added.
         InitializeMediator();
      }

      protected override void OnDestroy()
      {
         base.OnDestroy();

         OnRemove();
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
         // Injects from the first context that binds IMediationBinder; if none does, the screen
         // has no mediator.
         foreach (var c in allContexts)
         {
            var bindingExist = c.Container.HasBinding<IMediationBinder>();
            if (bindingExist)
            {
               c.Container.Inject(this);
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
      #endregion
   }
}
