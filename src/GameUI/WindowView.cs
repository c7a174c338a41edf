/*
 * A window that registers itself with a mediation binder during Awake and unregisters on destroy.
 * Zenject normally injects the binder; if it has not, the window searches scene contexts for one
 * that binds IMediationBinder and injects itself from the first found.
 */
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using UnityEngine;
using Zenject;

namespace GameUI
{
    public class WindowView : Window, IView
    {
        [Inject]
        private IMediationBinder _mediationBinder;

        protected LinkNode _ = new LinkNode();

        protected override void Awake()
        {
            base.Awake();
        
            OnRegister();
            InitializeMediator();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Runs after base disposal; OnRemove disposes again and then notifies the binder.
            OnRemove();
        }

        protected virtual void OnRegister()
        {
            // Roots the link node at this window's transform before the mediator is added.
            _.SetRoot(gameObject.transform);
        }

        private void InitializeMediator()
        {
            if (_mediationBinder == null)
            {
                // This is the fallback for windows created without Zenject injection; if no
                // context binds the binder, OnAdded is then called on null.
                SearchForContext();
            }

            _mediationBinder.OnAdded(this);
        }

        private void SearchForContext()
        {
            var contexts = FindObjectsOfType<Context>();
            foreach (var context in contexts)
            {
                var hasBinder = context.Container.HasBinding<IMediationBinder>();
                if (hasBinder)
                {
                    context.Container.Inject(this);
                    // The first matching context wins, even if several exist.
                    break;
                }
            }
        }

        protected virtual void OnRemove()
        {
            DisposeSyntax.DisposeBy(this);
            _mediationBinder.OnRemoved(this);
        }
    }
}
