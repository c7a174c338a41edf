/*
 * Coordinates modal windows over the current screen by handling dialog CREATED and DESTROYED mail.
 * Popups go into one global queue, and other dialogs go into per-screen lists keyed by screen
 * name. Dialogs are shown as soon as they register, while popups are picked one at a time by
 * Update once a screen has been shown and no transition is running. Before any window appears, the
 * screen is captured into a low-resolution texture shown as a backdrop, and the live screen is
 * suspended. When neither a popup nor a dialog is current, the screen is restored after the end of
 * the frame.
 */
using System;
using System.Linq;
using Game.Core;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class DialogManager : MonoBehaviour, IMailSubscriber<DialogStateUpdatedMessage>
    {
        #region serialize fields

        [SerializeField]
        private Transform _dialogsRoot;

        [SerializeField]
        private Transform _popupsRoot;

        /// <summary>
        /// The backdrop that displays the captured screen. DeactivateScreen and ActivateScreen use
        /// its active state to tell whether the screen is currently covered.
        /// </summary>
        [SerializeField]
        private RawImage _background;

        /// <summary>
        /// Parent for the resource panel created for the current window.
        /// </summary>
        [SerializeField]
        private RectTransform _rectTransform;

        #endregion

        #region private fields

        /// <summary>
        /// Non-null while a capture started by DeactivateScreen is running; ActivateScreen stops
        /// it.
        /// </summary>
        private Coroutine _bgSnapshotCoroutine;
        /// <summary>
        /// Non-null while ActivationCoroutine is restoring the screen; DeactivateScreen stops it so
        /// a new window keeps the backdrop.
        /// </summary>
        private Coroutine _bgHideCoroutine;
        /// <summary>
        /// Capture target, created once at a quarter of the screen size and destroyed in OnDestroy.
        /// </summary>
        private RenderTexture _rt;

        #endregion

        #region private members

        /// <summary>
        /// True from OnScreenShown until the next OnScreenChangeStarted; Update and UpdateDialogs
        /// do nothing while it is false.
        /// </summary>
        private bool _inited;
        /// <summary>
        /// Set when a screen is shown while popups are already queued. It lets popups without
        /// CanShowInIdle pass the scan, and is cleared as soon as a scan in UpdatePopups picks
        /// nothing.
        /// </summary>
        private bool _showPopupsOnStart;
        /// <summary>
        /// At most one popup is current; UpdatePopups picks no other until this one is unregistered
        /// or OnScreenShown clears it.
        /// </summary>
        private InfoPopup _currentPopup;
        /// <summary>
        /// The most recently shown dialog. Each ShowDialog call overwrites it, even while another
        /// dialog is visible.
        /// </summary>
        private DialogBehaviour _currentDialog;
        /// <summary>
        /// Only one resource panel exists at a time; CreateResourcePanel destroys the previous one
        /// first.
        /// </summary>
        private ResourcePanelBase _panel;

        #endregion

        #region Awake method and subscribing
        private void Awake()
        {
            // The mail subscription is made in Awake, before Start, so CREATED messages are
            // handled even before the screen events below are hooked.
            MailMessenger.Subscribe(this);
        }
        #endregion

        #region Initialisation
        private void Start()
        {
            // Requires the UI root and its screens manager to exist when this component starts.
            MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown += OnScreenShown;
            MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenChangeStarted += OnScreenChangeStarted; 
        }
        #endregion

        #region destroying

        private void OnDestroy()
        {
			// Screen events are unhooked only when the UI root is still reachable, since it may
			// already be gone during teardown.
			if (MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.IsPresent && MenuContext.CoreGameUI.UIRoot.ScreensManager != null)
            {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown -= OnScreenShown;
                MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenChangeStarted -= OnScreenChangeStarted;
            }

            DestroyResourcePanel();

            DeactivateAllDialogs();
            if (_currentPopup != null)
            {
                _currentPopup.Hide();
                _currentPopup = null;
            }
            _currentDialog = null;

            // The queues are cleared and then nulled. After this, UnregisterDialog returns at its
            // null check.
            _popupsQueue.Clear();
            _popupsQueue = null;

            if(_dialogsQueue == null)
            {
                return;
            }

            foreach (System.Collections.Generic.List<DialogBehaviour> dialogBehaviours in _dialogsQueue.Values)
            {
                if (dialogBehaviours != null)
                {
                    dialogBehaviours.Clear();
                }
            }
            _dialogsQueue.Clear();
            _dialogsQueue = null;

            MailMessenger.Unsubscribe(this);

            if (_rt != null)
            {
                GameObject.Destroy(_rt);
                _rt = null;
            }
        }
        #endregion

        private void Update()
        {
            // Popup handling waits until a screen exists and OnScreenShown has set _inited.
            if (MenuContext.CoreGameUI == null || MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen == null || !_inited)
            {
                return;
            }

            UpdatePopups();
        }

        #region queues
        /// <summary>
        /// Dialog lists keyed by screen name. Lists are kept even when empty and across screen
        /// changes, so dialogs registered on a screen are shown again by UpdateDialogs when a
        /// screen with the same name is shown.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<DialogBehaviour>> _dialogsQueue = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<DialogBehaviour>>();

        /// <summary>
        /// Popups in registration order. UpdatePopups picks the earliest eligible one, so later
        /// popups wait behind it.
        /// </summary>
        private System.Collections.Generic.List<InfoPopup> _popupsQueue = new System.Collections.Generic.List<InfoPopup>();
        #endregion

        public void MailReceived(DialogStateUpdatedMessage mail)
        {
            // Any other dialog state is ignored.
            switch (mail.State)
            {
                case DialogStateUpdatedMessage.DialogState.CREATED:
                    TryRegisterWindow(mail);
                    break;

                case DialogStateUpdatedMessage.DialogState.DESTROYED:
                    UnregisterWindow(mail.UpdatedDialog);
                    break;
            }
        }

        private void TryRegisterWindow(DialogStateUpdatedMessage mail)
        {
            // Windows that are null or have no ParentWindow are marked read and dropped without
            // registering.
            var validated = ValidateWindow(mail.UpdatedDialog);

            if (!validated)
            {
                MailMessenger.MarkMessageAsRead(mail);
                return;
            }

            // The nullable separates three outcomes. True marks the mail read, and so does an
            // exception, which is swallowed. A false result from RegisterDialog, when there is no
            // current screen, leaves the mail unread.
            bool? isRegistered = null;

            try
            {
                isRegistered = RegisterWindow(mail.UpdatedDialog);

            }
            catch (Exception)
            {
                MailMessenger.MarkMessageAsRead(mail);
            }

            if (isRegistered == true)
            {
                MailMessenger.MarkMessageAsRead(mail);
                return;
            }
        }


        private bool ValidateWindow(DialogBehaviour window)
        {
            if (window == null)
            {
                return false;
            }

            if (window.ParentWindow == null)
            {
                return false;
            }
            return true;
        }

        private void DeactivateAllDialogs()
        {
            foreach (var dialogsSet in _dialogsQueue.Values)
            {
                // Dialogs are only hidden and stay in their lists, so UpdateDialogs can show them
                // again later.
                dialogsSet.ForEach(dialog =>
                {
                    dialog.Hide();
                });
                _currentDialog = null;
            }
            DestroyResourcePanel();
        }

        private void UpdateDialogs()
        {
            System.Collections.Generic.List<DialogBehaviour> dialogs;

            if (_currentDialog == null && _inited && _dialogsQueue != null && _dialogsQueue.TryGetValue(MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.name, out dialogs))
            {
                // Each ShowDialog call sets _currentDialog, so all listed dialogs are shown and
                // the last one becomes current. For example, with [A, B] both are shown and B ends
                // as current.
                dialogs.ForEach(ShowDialog);
            }
        }

        private void UpdatePopups()
        {
            // Only one popup is shown at a time.
            if (_currentPopup != null)
            {
                return;
            }

            // No popup is picked while the UI root is missing or a screen transition runs; the
            // scan is skipped and the flag below is cleared.
            if (MenuContext.CoreGameUI.IsPresent && !MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition)
            {
                int count = _popupsQueue.Count;
                for (int i = 0; i < count; i++)
                {
                    InfoPopup popup = _popupsQueue[i];

                    if (popup == null)
                    {
                        continue;
                    }

                    bool canBeShownInCurrentState =(_showPopupsOnStart || popup.CanShowInIdle) && popup.CanBeShownOnScreen(); //нужно ли в данном состоянии менеджера окон(идет он стоит). И готов ли сам поп-ап быть показанным.
                    bool willBeInterrupted = _currentDialog != null && !popup.CanInterruptDialogs;    //будет ли окно прервано после отобажения

                    if (canBeShownInCurrentState && !willBeInterrupted)
                    {
                        _currentPopup = popup;
                        break;
                    }
                }
            }

            // A popup picked here always passes the second condition, because the same test was
            // part of the scan. Showing happens once, since later calls return at the
            // current-popup check.
            if (_currentPopup == null)
            {
                _showPopupsOnStart = false;
            }
            else if(_showPopupsOnStart || _currentPopup.CanShowInIdle)
            {
                DeactivateScreen(() =>
                {
                    CreateResourcePanel(_currentPopup);
                    _currentPopup.Show();
                });
            }
        }
        
        public bool RegisterWindow(DialogBehaviour window)
        {
            if (window is InfoPopup)
            {
                return RegisterPopup(window as InfoPopup);
            }
            else
            {
                return RegisterDialog(window);
            }
        }

        public void UnregisterWindow(DialogBehaviour window)
        {
            // Destroys the current resource panel, whichever window created it.
            if (window.ResourceSettings != null)
            {
                DestroyResourcePanel();
            }

            if (window is InfoPopup)
            {
                UnregisterPopup(window as InfoPopup);
            }
            else
            {
                UnregisterDialog(window);
            }
        }

        private bool RegisterPopup(InfoPopup behaviour)
        {
            // Popups always register successfully. They are not shown here; UpdatePopups picks
            // them later.
            _popupsQueue.Add(behaviour);
            behaviour.ParentWindow.transform.SetParent(_popupsRoot, false);
            return true;
        }
        
        private bool RegisterDialog(DialogBehaviour behaviour)
        {
            if (MenuContext.CoreGameUI.UIRoot == null || MenuContext.CoreGameUI.UIRoot.ScreensManager == null || MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen == null)
            {
                return false;
            }

            System.Collections.Generic.List<DialogBehaviour> _screenDialogsQueue;
          
            // Dialogs are filed under the screen that is current when they arrive. A list is
            // created on the first dialog for that screen name.
            _dialogsQueue.TryGetValue(MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.name, out _screenDialogsQueue);

            if (_screenDialogsQueue == null)
            {
                _screenDialogsQueue = new System.Collections.Generic.List<DialogBehaviour>();
                _dialogsQueue.Add(MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.name, _screenDialogsQueue);
            }

            // Moving the dialog to last sibling under the dialogs root makes it draw above earlier
            // dialogs.
            behaviour.ParentWindow.transform.SetParent(_dialogsRoot, false);
            behaviour.ParentWindow.transform.SetAsLastSibling();

            _screenDialogsQueue.Add(behaviour);
            // A new dialog is shown immediately and becomes current, even over an existing dialog.
            ShowDialog(behaviour);
            return true;
        }

        private void UnregisterPopup(InfoPopup behaviour)
        {
            if (_currentPopup == behaviour)
            {
                _currentPopup = null;
            }
            // After removal, the queue is rescanned so the next eligible popup can appear. The
            // screen is restored only when nothing else is current.
            _popupsQueue.Remove(behaviour);
            UpdatePopups();
            if (_currentPopup == null && _currentDialog == null)
            {
                ActivateScreen();
            }
        }

        private void UnregisterDialog(DialogBehaviour behaviour)
        {
            if (_dialogsQueue == null)
            {
                return;
            }

            if (_currentDialog == behaviour)
            {
                _currentDialog = null;
            }

            var kvp = _dialogsQueue.FirstOrDefault(x => x.Value.Contains(behaviour));
           

            if (kvp.Value != null)
            {
                kvp.Value.Remove(behaviour);
            }
            else
            {
                // A dialog found in no list throws. This happens on the DESTROYED mail path, which
                // has no catch.
                throw new Exception("Cant destroy unregistered dialog");
            }
            
            // Reshows the current screen's remaining dialogs if none is current.
            UpdateDialogs();
            if (_currentPopup == null && _currentDialog == null)
            {
                ActivateScreen();
            }
        }

        private void OnScreenChangeStarted(UIScreen screen)
        {
            // Hides every dialog, restores the screen, and pauses popup and dialog updates until
            // OnScreenShown.
            DeactivateAllDialogs();
            ActivateScreen();
            _inited = false;
        }

        private void OnScreenShown(UIScreen screen)
        {
            // Queued popups at screen arrival get the start allowance, even if they lack
            // CanShowInIdle.
            if (_popupsQueue.Count > 0)
            {
                _showPopupsOnStart = true;
            }
            _inited = true;
            UpdateDialogs();

            if (_currentPopup != null)
            {
                // The visible popup is hidden and cleared so UpdatePopups chooses again for the
                // new screen; it stays queued and may be picked again.
                _currentPopup.Hide();
                _currentPopup = null;
            }

            UpdatePopups();
        }

        public void ShowDialog(DialogBehaviour behaviour)
        {
            // Set before DeactivateScreen, because the show callback may run only after the
            // capture finishes.
            _currentDialog = behaviour;
            DeactivateScreen(() =>
            {
                CreateResourcePanel(behaviour);
                behaviour.Show();
            });
        }

        private void DeactivateScreen(System.Action onFinish)
        {
            // A pending restore is cancelled so the backdrop stays up for the new window.
            if (_bgHideCoroutine != null)
            {
                StopCoroutine(_bgHideCoroutine);
                _bgHideCoroutine = null;
            }

            // When the screen is already covered or a capture is in progress, onFinish runs at
            // once instead of starting a second capture.
            if (_bgSnapshotCoroutine != null || _background.gameObject.activeSelf)
            {
                onFinish();
                return;
            }

            UIScreen currentScreen = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen;

            if (_rt == null)
            {
                // Shifting right by 2 divides by 4: a 1920x1080 screen gives a 480x270 texture.
                int w = Screen.width >> 2;
                int h = Screen.height >> 2;
                _rt = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
                _background.texture = _rt;
            }

            // The screen is presuspended before the capture and suspended in the callback after
            // the backdrop is active.
            MenuContext.CoreGameUI.UIRoot.ScreensManager.PresuspendScreen();

            // currentScreen is read before the capture starts, so the callback acts on the screen
            // that was current at the request.
            _bgSnapshotCoroutine = StartCoroutine(MenuContext.CoreGameUI.UIRoot.FadeInOutController.CaptureScreen(() =>
            {
                _bgSnapshotCoroutine = null;
                _background.gameObject.SetActive(true);

                if (currentScreen != null)
                {
                    MenuContext.CoreGameUI.UIRoot.ScreensManager.SuspendScreen();

                    I3DScreenContainer i3DScreenContainer = currentScreen as I3DScreenContainer;
                    if (i3DScreenContainer != null) i3DScreenContainer.GetUI3DScreenBase().gameObject.SetActive(false);
                }

                onFinish();
            }, _background, flipY: true));
        }

        private void ActivateScreen()
        {
            // A running capture is stopped first so it cannot cover the screen again.
            if (_bgSnapshotCoroutine != null)
            {
                StopCoroutine(_bgSnapshotCoroutine);
                _bgSnapshotCoroutine = null;
            }

            // Nothing to do when a restore is already running or the backdrop is hidden.
            if (_bgHideCoroutine != null || !_background.gameObject.activeSelf)
            {
                return;
            }

            _bgHideCoroutine = StartCoroutine(ActivationCoroutine());
        }

        private System.Collections.IEnumerator ActivationCoroutine()
        {
            // The screen is unsuspended and the backdrop hidden only after the end of the frame,
            // so both changes land together.
            yield return new WaitForEndOfFrame();

            if (MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen != null)
            {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.UnsuspendScreen();
                I3DScreenContainer i3DScreenContainer = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen as I3DScreenContainer;
                if (i3DScreenContainer != null) i3DScreenContainer.GetUI3DScreenBase().gameObject.SetActive(true);
            }

            _bgHideCoroutine = null;
            _background.gameObject.SetActive(false);

            yield return null;
        }

        private void CreateResourcePanel(DialogBehaviour behaviour)
        {
            // Windows without ResourceSettings keep any existing panel; otherwise the previous
            // panel is replaced and the new one is parented under _rectTransform.
            if (behaviour.ResourceSettings != null)
            {
                DestroyResourcePanel();
                _panel = ResourcePanelFactoryUtils.Create(behaviour.ResourceSettings, behaviour);
                _panel.SetParent(_rectTransform);
            }
        }

        private void DestroyResourcePanel()
        {
            if (_panel != null)
            {
                GameObject.Destroy(_panel.gameObject);
                _panel = null;
            }
        }

        public bool CloseActiveWindow()
        {
            // A popup is closed before a dialog. The method returns false only when neither
            // exists.
            if (_currentPopup != null)
            {
                _currentPopup.ParentWindow.OnHideButtonClick();
                return true;
            }
            if (_currentDialog != null)
            {
                _currentDialog.ParentWindow.OnHideButtonClick();
                return true;
            }
            return false;
        }

        public void OnBackgroundClick()
        {
            // Background clicks go to the current popup first, and otherwise to the current
            // dialog.
            if (_currentPopup != null)
            {
                _currentPopup.ParentWindow.OnBackgroundClick();
            }
            else if(_currentDialog != null)
            {
                _currentDialog.ParentWindow.OnBackgroundClick();
            }
        }

        public void LogDialogs()
        {
            string dialogs = String.Empty;
            foreach (string key in _dialogsQueue.Keys)
            {
                if (_dialogsQueue[key].Count > 0)
                {
                    _dialogsQueue[key].ForEach(d => { dialogs += (d.ToString() + "||"); });
                }
            }

            foreach (InfoPopup popup in _popupsQueue)
            {
            }
        }
    }
}
