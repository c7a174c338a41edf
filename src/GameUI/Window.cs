/*
 * Base popup window. Start hides the window and, if a prefab is set, instantiates a dialog
 * behaviour linked back to it. Bind stores the OK, cancel, hide and close callbacks; each button
 * handler runs its callback and then Close, which calls OnHide and the close callback and destroys
 * the GameObject. Focus is a toggle that fires Stick or Unstick animator triggers, and Select and
 * Deselect toggle it only when the state differs. OnShow, OnHide and OnStateUpdateToShown are
 * empty hooks for subclasses.
 */
using System;
using Solvovel.App.Utils.DisposableManagement;
using UnityEngine;

namespace GameUI
{
    public class Window : MonoBehaviour, Solvovel.App.Components.IChangeVisible
    {
        public DialogBehaviour BaseBehaviourPrefab;
        
        [SerializeField]
        protected Animator _stickPopup;

        protected Action _onOKClicked;
        protected Action _onCancelClicked;
        protected Action _onHideClicked;
        protected Action _onClosePopup;

        /// <summary>
        /// By default a background click closes the window through the hide path.
        /// </summary>
        private bool _allowBGHide = true;
        
        protected bool _focused = false;
        
        public DialogBehaviour DialogBehaviourInstance { get; protected set; }
        
        protected virtual void Awake()
        {
            
        }
        
        protected virtual void ChooseBehaviour()
        {
            if (BaseBehaviourPrefab != null)
            {
                DialogBehaviourInstance = Instantiate(BaseBehaviourPrefab);
                DialogBehaviourInstance.SetParentWindow(this);
            }
        }
        
        public virtual void Start()
        {            
            // The window starts inactive and is shown later, for example through SetVisible.
            gameObject.SetActive(false);
            ChooseBehaviour();
        }
        
        public virtual void OnOKButtonClick()
        {
            if (_onOKClicked != null)
            {
                _onOKClicked();
            }

            // Close runs even without a callback, so every button dismisses the window.
            Close();
        }

        public virtual void OnCancelButtonClick()
        {
            if (_onCancelClicked != null)
            {
                _onCancelClicked();
            }

            Close();
        }
        
        public virtual void OnHideButtonClick()
        {
            if(_onHideClicked != null)
            {
                _onHideClicked();
            }

            Close();
        }


        public virtual void OnBackgroundClick()
        {
            if (_allowBGHide)
            {
                // A background click behaves exactly like the hide button: it runs the hide
                // callback and then Close.
                OnHideButtonClick();
            }
        }


        /// <summary>
        /// All four callbacks are replaced together, so passing null clears a previous binding.
        /// </summary>
        public virtual void Bind(Action onOK, Action onCancel, Action onHide, Action onClose = null)
        {
            _onOKClicked = onOK;
            _onCancelClicked = onCancel;
            _onHideClicked = onHide;
            _onClosePopup = onClose;
        }

        public virtual void Close()
        {
            OnHide();
            if(_onClosePopup != null)
            {
                _onClosePopup();
            }

            // Unity's overloaded equality makes this false if a callback already destroyed the
            // window, so Destroy is not called twice.
            if (this != null)
            {
                Destroy(gameObject);
            }
        }

        public virtual void OnInputFocusChanged()
        {
            // Calling this directly always flips focus; Select and Deselect guard it so the
            // triggers fire only on a real change.
            _focused = !_focused;

            if (_stickPopup != null)
            {
                _stickPopup.SetTrigger(_focused ? "Stick" : "Unstick");
            }
        }

        public void Select()
        {
            if (!_focused)
            {
                OnInputFocusChanged();
            }
        }

        public void Deselect()
        {
            if (_focused)
            {
                OnInputFocusChanged();
            }
        }
        
        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
        }

        public void SetAllowBGHide(bool isAllowed)
        {
            _allowBGHide = isAllowed;
        }
        
        public virtual void OnDestroy()
        {
            // Disposes whatever was registered against this window before the prefab reference is
            // dropped.
            Solvovel.App.Utils.DisposableManagement.DisposeSyntax.DisposeBy(this);
            BaseBehaviourPrefab = null;
        }

        public virtual void OnStateUpdateToShown()
        {
        }
        
        /// <summary>
        /// Implements IChangeVisible by toggling only the GameObject's active state, without the
        /// OnShow or OnHide hooks.
        /// </summary>
        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }
    }
}
