/*
 * Base for full screens. In Awake it registers with the screens manager under a type parsed from
 * the object's name. It owns serialized child parts plus submissive parts, which subclasses add on
 * each activation and which are cleared on deactivation. Show activates all parts, applies the
 * pixel-perfect override and then animates. The finish callback waits for both the screen's
 * animation and every part. Hide restores the canvas setting, and back goes to the previous screen
 * or asks to quit.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using GameUI;
using UnityEngine;

namespace GameUI
{
    public class UIScreen : BaseUIScreenPart
    {
        [SerializeField] private ResourcePanelSettingsBase _resourcePanelSettings;
        /// <summary>
        /// Permanent parts set in the inspector; they are shown, hidden, activated and deactivated
        /// with the screen.
        /// </summary>
        [SerializeField] protected List<BaseUIScreenPart> _childParts = new List<BaseUIScreenPart>();
        /// <summary>
        /// Parts added through AddChildPart for one activation; only these, along with the screen
        /// itself, get OnScreenShowed and OnScreenHided.
        /// </summary>
        protected List<BaseUIScreenPart> _submissiveParts = new List<BaseUIScreenPart>();
        [SerializeField] private bool _isSavedInHistory = true;
		private Dictionary<String, String> _payload = new Dictionary<String, String>();
		private ScreensManager.Screens _screenType;

        [SerializeField] private bool _overridePixelPerfect;
        [SerializeField] private bool _preferredPixelPerfect;
        private bool _originalPixelPerfect;
		
		public virtual void OnBackPressed()
		{
            // ShowPrevScreen returns false when there is nowhere to go back to, and the quit popup
            // is shown instead.
            if (!MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true))
            {
                MenuContext.CoreGameUI.ShowQuitApplicationPopup(Application.Quit);
            }
		}
		
        public static void Show(ScreensManager.Screens screen, Dictionary<string, string> payload = null)
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(screen, payload);
        }
        
        public override void Show(Action onFinallyShowed = null)
        {
            // Activation comes first so that subclass Activate overrides can add their parts
            // before ShowParts counts them.
            Activate();
            OverrideCanvasSettings();
            base.Show(onFinallyShowed);
        }
        
        public override void Hide()
        {
            RestoreCanvasSettings();
            base.Hide();
        }
		
        protected override void Awake()
        {
            // The type comes from the object name up to '(', so "Garage(Clone)" gives
            // Screens.Garage; a name that matches no enum member makes Enum.Parse throw.
            _screenType = (ScreensManager.Screens)Enum.Parse(typeof(ScreensManager.Screens), name.Split('(')[0]);
            base.Awake();
            MenuContext.CoreGameUI.UIRoot.ScreensManager.RegisterScreen(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unregisters only while the core UI still exists, since it may already be gone during
            // teardown.
            if (MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.IsPresent)
            {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.UnregisterScreen(this);
            }
        }

        protected override void StartShowAnimation(Action onFinallyShowed)
        {
            // Two signals must arrive, one from the base animation and one from ShowParts;
            // whichever comes second calls onFinallyShowed.
            int count = 0;

            Action action = () =>
            {
                count++;

                if (count == 2 && onFinallyShowed != null)
                {
                    onFinallyShowed();
                }
            };
            base.StartShowAnimation(action);
            ShowParts(action);
        }

        protected override void StartHideAnimation(Action onFinallyClosed, bool deactivateOnAnimationFinish)
        {
            int count = 0;

            // Same two-signal gate as showing: the base hide animation and HideParts must both
            // finish before onFinallyClosed runs.
            Action action = () =>
            {
                count++;

                if (count == 2 && onFinallyClosed != null)
                {
                    onFinallyClosed();
                }
            };
            base.StartHideAnimation(action, deactivateOnAnimationFinish);
            HideParts(action, deactivateOnAnimationFinish);
        }

        protected override void OnHideActions()
        {
            base.OnHideActions();
            // Hides the parts without a callback and without deactivating them.
            HideParts(null, false);
        }

        public override void Activate()
        {
            ActivateParts();
            base.Activate();
        }

        public override void Deactivate()
        {
            DeactivateParts();
            // Clearing after deactivation lets the next Activate add the submissive parts again
            // without duplicates.
            _submissiveParts.Clear();
            base.Deactivate();
        }

        protected void AddChildPart(BaseUIScreenPart part)
        {
            // Adds to the submissive list, not the serialized child parts.
            _submissiveParts.Add(part);
        }

        protected void ShowParts(Action onScreenShowed)
        {
            Action onShow = null;
            // Each part's completion adds one, for example 1 submissive part and 2 child parts
            // wait for 3 calls before finishing.
            int waitingCount = _submissiveParts.Count + _childParts.Count;
            int? count = 0;
            
            onShow = () =>
            {
                count++;
                if (count != null && count >= waitingCount)
                {
                    // Child parts get no OnScreenShowed here; only the submissive parts and the
                    // screen itself do.
                    _submissiveParts.ForEach(part => { part.OnScreenShowed(); });
                    OnScreenShowed();

                    if (onScreenShowed != null)
                    {
                        onScreenShowed();
                    }
                }
            };

            // This call runs at once only when there are no parts, so the screen completes showing
            // immediately.
            if (waitingCount == 0)
            {
                onShow();
            }

            _submissiveParts.ForEach(part => { part.Show(onShow); });
            _childParts.ForEach(part => { part.Show(onShow); });
        }

        protected void HideParts(Action onScreenHided, bool deactivateOnAnimationFinish)
        {

            Action onHide = null;
            // onHide runs from part callbacks, or at once when there are no parts.
            int waitingCount = _submissiveParts.Count + _childParts.Count;
            int? count = 0;

            onHide = () =>
            {
                count++;

                // Finishes once every part has reported, then notifies the submissive parts, the
                // screen and the caller.
                if (count != null && count >= waitingCount)
                {
                    _submissiveParts.ForEach(part => { part.OnScreenHided(); });
                    OnScreenHided();

                    if (onScreenHided != null)
                    {
                        onScreenHided();
                    }
                }
            };

            if (waitingCount == 0)
            {
                onHide();
            }

            _submissiveParts.ForEach(part => { part.Hide(onHide, deactivateOnAnimationFinish); });
            _childParts.ForEach(part => { part.Hide(onHide, deactivateOnAnimationFinish); });
        }

        protected void ActivateParts()
        {
            _submissiveParts.ForEach(part => { part.Activate(); });
            _childParts.ForEach(part => { part.Activate(); });
        }

        protected void DeactivateParts()
        {
            // Null entries are skipped in both lists.
            for (int i = 0; i < _submissiveParts.Count; i++)
            {
                if (_submissiveParts[i] != null)
                    _submissiveParts[i].Deactivate();
            }

            for (int i = 0; i < _childParts.Count; i++)
            {
                if (_childParts[i] != null)
                    _childParts[i].Deactivate();
            }
        }

        public bool IsSavedInHistory()
        {
            return _isSavedInHistory;
        }

        /// <summary>
        /// Key-value data given with ShowScreen; subclasses such as ProfileScreen read it in
        /// Activate.
        /// </summary>
        public Dictionary<String, String> Payload
		{
			get{return _payload;}
			set
			{
				_payload = value;
			}
		}
		
		public ScreensManager.Screens ScreenType
		{
			get{return _screenType;}
		}
        
        public ResourcePanelSettingsBase ResourcePanelSettings
        {
            get { return _resourcePanelSettings; }
        }
        
        private void OverrideCanvasSettings()
        {
            // The current value is saved on every Show and put back on Hide only when this screen
            // overrides it.
            _originalPixelPerfect = MenuContext.CoreGameUI.UIRoot.PixelPerfect;
            if (_overridePixelPerfect)
            {
                MenuContext.CoreGameUI.UIRoot.PixelPerfect = _preferredPixelPerfect;
            }
        }

        private void RestoreCanvasSettings()
        {
            if (_overridePixelPerfect)
            {
                MenuContext.CoreGameUI.UIRoot.PixelPerfect = _originalPixelPerfect;
            }
        }
    }
}
