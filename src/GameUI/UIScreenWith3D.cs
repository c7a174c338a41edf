/*
 * A screen paired with a 3D screen of type T. In Awake it subscribes to the screens manager's load
 * event. It adopts the first loaded screen of type T, pops that screen from the manager and
 * unsubscribes. Activation and deactivation turn the 3D object on and off. Destroying the screen
 * destroys the 3D object, or unsubscribes if none was ever adopted.
 */
using GameUI;
using UnityEngine;

namespace GameUI
{
    public class UIScreenWith3D<T> : UIScreen, I3DScreenContainer, I3DScreenUser<T> where T : UI3DScreen
    {
        /// <summary>
        /// Scene name that the screens manager reads through Get3DSceneName.
        /// </summary>
        [SerializeField] private string _3DSceneName = string.Empty;

        public UI3DScreen GetUI3DScreenBase()
        {
            return UI3DScreen;
        }

        public T UI3DScreen { get; protected set; }

        public string Get3DSceneName()
        {
            return _3DSceneName;
        }

        protected virtual void UI3DScreenLoaded(UI3DScreen screen)
        {
            // Loaded screens of other types are ignored and the subscription stays in place.
            // Subclasses call this first and then check UI3DScreen.
            var screenWithType = screen as T;
            if (screenWithType != null)
            {
                UI3DScreen = screenWithType;
                Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.Pop3DScreen(UI3DScreen);
                Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.onUI3DScreenLoaded -= UI3DScreenLoaded;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.onUI3DScreenLoaded += UI3DScreenLoaded;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (UI3DScreen != null)
            {
                // An adopted 3D screen was already unsubscribed while loading, so only the case
                // where none was adopted needs unsubscribing here.
                Destroy(UI3DScreen.gameObject);
            }
            else if (Game.Core.MenuContext.CoreGameUI != null && Game.Core.MenuContext.CoreGameUI.IsPresent)
            {
                Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.onUI3DScreenLoaded -= UI3DScreenLoaded;
            }
        }

        public override void Close(System.Action onFinallyClosed)
        {
            base.Close(onFinallyClosed);
        }

        public override void Activate()
        {
            if (UI3DScreen != null)
            {
                // The 3D object is turned on before the parts activate, and turned off before they
                // deactivate.
                UI3DScreen.gameObject.SetActive(true);
            }

            base.Activate();
        }

        public override void Deactivate()
        {
            if (UI3DScreen != null)
            {
                UI3DScreen.gameObject.SetActive(false);
            }

            base.Deactivate();
        }
    }
}
