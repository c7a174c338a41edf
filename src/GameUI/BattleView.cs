/*
 * Battle UI windows and the navigator that stacks them. BattleView shows or hides its game object
 * and raises OnShowed and OnHided. DidEnterForeground and DidEnterBackground move a view to the
 * top and switch UI navigation of its controls on or off. BattleViewsNavigator listens to
 * registered views and keeps the opened ones in show order. When one is shown it sends the others
 * to the background, and when one hides it brings the newest remaining one back. The back action
 * goes to the newest opened view or, with none open, to BattleMenuView.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Game.Mail;
using Game.Match;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace GameUI
{
    public abstract class BattleView : MonoBehaviour, IBattleView
    {
        /// <summary>
        /// Controls whose navigation is switched; the first one that is interactable and active
        /// gets the selection.
        /// </summary>
        [SerializeField] protected Selectable[] _selectables;
        [SerializeField] protected GameObject _back;
        [SerializeField] protected bool _menuIsAccessible;
        
        public event EventHandler OnShowed;
        
        public event EventHandler OnHided;
        

        public event EventHandler OnEnterForeground;
        public event EventHandler OnEnterBackground;

        private void EnableNavigation()
        {
            for (var i = 0; i < _selectables.Length; i++)
            {
                var navigation = _selectables[i].navigation;
                navigation.mode = Navigation.Mode.Automatic;
                _selectables[i].navigation = navigation;
            }

            // Activation comes before the selection search, since isActiveAndEnabled is false for
            // controls under an inactive object.
            gameObject.SetActive(true);

            for (var i = 0; i < _selectables.Length; i++)
                if (_selectables[i].interactable && _selectables[i].isActiveAndEnabled)
                {
                    EventSystem.current.SetSelectedGameObject(_selectables[i].gameObject);
                    break;
                }

            _back.SetActive(true);
        }

        private void DisableNavigation()
        {
            for (var i = 0; i < _selectables.Length; i++)
            {
                var navigation = _selectables[i].navigation;
                navigation.mode = Navigation.Mode.None;
                _selectables[i].navigation = navigation;
            }

            // Hides the object without raising OnHided, so the navigator keeps the view in its
            // opened list.
            gameObject.SetActive(false);
            _back.SetActive(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            if (OnShowed != null) OnShowed(this, EventArgs.Empty);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
            if (OnHided != null) OnHided(this, EventArgs.Empty);
        }

        public virtual void HandleBackClick()
        {
            Hide();
        }

        public virtual void DidEnterForeground()
        {
            // The last sibling is drawn last under the same parent, so the view appears on top.
            transform.SetAsLastSibling();
            EnableNavigation();
            if (OnEnterForeground != null) OnEnterForeground(this, EventArgs.Empty);
        }

        public virtual void DidEnterBackground()
        {
            DisableNavigation();
        }
        
        public bool IsMenuAccessible()
        {
            return _menuIsAccessible;
        }
    }

    public class BattleViewsNavigator : Service
    {
        /// <summary>
        /// Every registered view; searched by Show&lt;T&gt;.
        /// </summary>
        private readonly List<IBattleView> _views = new List<IBattleView>();
        /// <summary>
        /// Opened views in the order they were first shown; the last one counts as the top.
        /// </summary>
        private readonly List<IBattleView> _openedViews = new List<IBattleView>();

        public event Action<IBattleView> OnViewAppeared;
        public event Action<IBattleView> OnViewDisappeared;
        public event Action<IBattleView> OnLastViewDisappeared;

        public override void Begin()
        {
            if (Match.instance != null)
            {
                // Every opened view is hidden when the match reports that it finished; End removes
                // this handler.
                Match.instance.MatchFinishedEvent += OnMatchFinished;
            }
        }

        public override void End()
        {
            _views.Clear();
            _openedViews.Clear();
            
            if (Match.instance != null)
            {
                Match.instance.MatchFinishedEvent -= OnMatchFinished;
            }
        }
        
        public void Register(IBattleView view)
        {
            view.OnShowed += ViewShowed;
            view.OnHided += ViewHided;
            view.OnEnterForeground += ViewAppeared;
            // The presenters in this document subscribe their own OnShowed handler before
            // registering, so their DidEnterForeground runs before ViewShowed backgrounds the
            // other views.
            _views.Add(view);
        }

        public void Show<T>() where T : IBattleView
        {
            for (var i = 0; i < _views.Count; i++)
            {
                var view = _views[i];

                // Exact type match: subclasses of T are not shown, but every registered view of
                // exactly type T is.
                if (view.GetType() == typeof(T))
                {
                    view.Show();
                }
            }
        }

        public void HideAll()
        {
            // Walks backwards because each Hide removes the view from _openedViews through
            // ViewHided.
            for (var i = _openedViews.Count - 1; i >= 0; i--)
            {
                _openedViews[i].Hide();
            }
        }
        
        public void HandleBackClick()
        {
            if (_openedViews.Count > 0)
            {
                _openedViews[_openedViews.Count-1].HandleBackClick();
            }
            else
            {
                // With nothing open, back opens the battle menu.
                Show<BattleMenuView>();
            }
        }

        private void OnMatchFinished(MatchState newMatchState, MatchState prevMatchState)
        {
            HideAll();
        }

        private void ViewShowed(object sender, EventArgs e)
        {
            // Example: with A and B opened, showing A again backgrounds only B and leaves A at its
            // index, so B stays last in the list.
            var hasIndex = false;
            var view = sender as IBattleView;
            for (var i = 0; i < _openedViews.Count; i++)
            {
                var hasView = ReferenceEquals(_openedViews[i], view);
                if (hasView)
                {
                    hasIndex = true;
                }
                else
                {
                    _openedViews[i].DidEnterBackground();
                }
            }

            if (!hasIndex)
            {
                _openedViews.Add(view);
            }
        }

        private void ViewHided(object sender, EventArgs e)
        {
            // Removing a view that is not in the list changes nothing, but the disappeared events
            // below still fire.
            _openedViews.Remove(sender as IBattleView);
            OnViewDisappeared.SafeInvoke(sender as IBattleView);

            if (_openedViews.Count > 0)
            {
                _openedViews[_openedViews.Count - 1].DidEnterForeground();
            }
            else
            {
                OnLastViewDisappeared.SafeInvoke(sender as IBattleView);
            }
        }

        private void ViewAppeared(object sender, EventArgs e)
        {
            // Raised for each DidEnterForeground, including the one the navigator itself triggers
            // after a hide.
            OnViewAppeared.SafeInvoke(sender as IBattleView);
        }

        public bool AnyViewVisible()
        {
            return _openedViews.Count > 0;
        }
    }
}
