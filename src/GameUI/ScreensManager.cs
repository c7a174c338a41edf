/*
 * Drives menu screen navigation: it waits until the player is loaded and the server balance is up
 * to date, picks a first screen, then runs each switch as a single transition coroutine at a time.
 * A switch freezes the view, hides or closes the current screen, finds or loads the target by its
 * enum name, attaches a resource panel and shows the screen with a fade-in. Screens join the held
 * list through RegisterScreen and 3D scenes through Push3DScreen, and a stack of screen types
 * backs ShowPrevScreen. InTransition stays true from a switch's start until the new screen's
 * fade-in completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Core;
using Game.LOD;
using Game.Logger;
using Game.Mail;
using Photon.Reconnector;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.Impl;

namespace GameUI
{
    public class ScreensManager : MonoBehaviour, IMailSubscriber<Game.Core.Balance.ServerBalanceChangedMail>
    {
        public static string UseCachingPrefId = "UseScreensCache";

        private ResourcePanelBase _resourcePanel;

        /// <summary>
        /// Screen types that are hidden rather than closed when left and, with caching on, are
        /// loaded and warmed up at start so later visits reuse the same instance.
        /// </summary>
        [SerializeField] private List<Screens> _alwaysCached = new List<Screens>();
        private bool _useCaching;
        /// <summary>
        /// Non-null while a transition coroutine runs; LoadUIScreen drops any request made
        /// meanwhile.
        /// </summary>
        private Coroutine _transitionRunning;

        /// <summary>
        /// 3D scenes reported through Push3DScreen; Load3DScreen looks them up by name before
        /// loading a new one.
        /// </summary>
        private List<UI3DScreen> _UI3DScenes = new List<UI3DScreen>();
        /// <summary>
        /// Every screen instance held in memory, hidden ones included; FindScreen searches here by
        /// exact name.
        /// </summary>
        private List<UIScreen> _loadedScreens = new List<UIScreen>();
        [SerializeField] private ChatUIManager _chatUiManager;
        private UIScreen _currentScreen;
        /// <summary>
        /// Screen types to go back to, most recent on top; an entry equal to the shown screen is
        /// skipped by ShowPrevScreen and GetPrevScreen.
        /// </summary>
        private Stack<Screens> _prevScreensStack = new Stack<Screens>();

        [SerializeField] private RectTransform _rectTransform;
        public UIScreen currentScreen { get { return _currentScreen; } }

        public ChatUIManager chatUiManager { get { return _chatUiManager; } }

        /// <summary>
        /// Raised when a 3D scene is pushed and when Load3DScreen reuses one already held.
        /// </summary>
        public event Action<UI3DScreen> onUI3DScreenLoaded;
        public event Action<UIScreen> OnScreenShown;
        /// <summary>
        /// Raised at the start of each transition, always with null because the target is not
        /// loaded yet.
        /// </summary>
        public event Action<UIScreen> OnScreenChangeStarted;

        /// <summary>
        /// Each name doubles as an asset name: screens load from UI/Screens/&lt;name&gt;, warm-up
        /// scenes as &lt;name&gt;Screen, and a loaded screen is matched by this name, so renaming a
        /// member changes which asset loads. Explicit numbers pin the values after gaps, e.g.
        /// Matchmaking is 13 and Profile 16, BankFestival 21, RegularChestsScreen 38.
        /// </summary>
        public enum Screens
        {
            Garage,
            ChangeMech,
            MechView,
            QuestsScreen,
            MechEquip,
            ChangeEquipment,
            Bank,
            BankClanmate,
            Squad,
            BestPilot,
            Laboratory,
            Clan,
            PostCombat,
            Matchmaking,            
            Profile = 16,
            BankPromo,
            MatchmakingSquad,
            PermanentGacha,
            BankFestival = 21,
            ClanExpansion,
            League,
            Inbox,
            Menu,
            DreamSquad,
            Referrals,
            InfluenceShop,
            Offers,
            Duel,
            MatchmakingDuel,
            Inventory,
            CardsLottery,
            LotteryList,
            WheelOfFortuneLottery,
            RegularChestsScreen = 38,
            BattleChestsScreen,
            MonopolyLottery,
            BuffShop,
        }

        void Start()
        {
            // Marked busy until the first screen is shown; ScreenShown clears it.
            InTransition = true;

            // Init needs both a loaded player and an up-to-date server balance; each of these two
            // signals retries TryInitIfLoaded, and the call below covers the case where both
            // already hold.
            if (!Player.isLoaded)
            {
                Player.playerLoadedEvent += OnPlayerLoaded;
            }

            MailMessenger.Subscribe<Game.Core.Balance.ServerBalanceChangedMail>(this);

            TryInitIfLoaded();
        }

        void OnDestroy()
        {
            Player.playerLoadedEvent -= OnPlayerLoaded;
            MailMessenger.Unsubscribe<Game.Core.Balance.ServerBalanceChangedMail>(this);


            // Destroys every held 3D scene and screen, hidden ones included, then clears the
            // lists, history and event so nothing keeps references to them.
            for (int i = _UI3DScenes.Count - 1; i >= 0; i--)
            {
                Destroy(_UI3DScenes[i].gameObject);
            }
            _UI3DScenes.Clear();

            for (int i = _loadedScreens.Count - 1; i >= 0; i--)
            {
                Destroy(_loadedScreens[i].gameObject);
            }

            DestroyResourcePanel();

            _prevScreensStack.Clear();
            _currentScreen = null;
            _transitionRunning = null;
            _loadedScreens.Clear();
            onUI3DScreenLoaded = null;
        }

        void OnPlayerLoaded()
        {
            TryInitIfLoaded();
        }

        public void MailReceived(Game.Core.Balance.ServerBalanceChangedMail message)
        {
            TryInitIfLoaded();
        }

        private void TryInitIfLoaded()
        {    
            // Both subscriptions are dropped before starting InitScreens, so a later player-loaded
            // event or balance mail cannot start initialization a second time.
            if (Player.isLoaded && ApplicationContext.ServerBalanceService.IsActual)
            {
                Player.playerLoadedEvent -= OnPlayerLoaded;
                MailMessenger.Unsubscribe<Game.Core.Balance.ServerBalanceChangedMail>(this);

                StartCoroutine(InitScreens());
            }
        }

        void OnEnable()
        {
            // Mirrors the manager's own enable state onto the shown screen.
            if (_currentScreen != null)
            {
                _currentScreen.Activate();
            }
        }

        void OnDisable()
        {
            if (_currentScreen != null)
            {
                _currentScreen.Deactivate();
            }
        }

        public void ShowScreen(Screens targetScreen, Dictionary<string, string> payload = null)
        {
            // A request for the screen already shown is ignored; otherwise the current screen is
            // pushed to history if it allows it.
            if (_currentScreen == null || targetScreen != _currentScreen.ScreenType)
            {
                ShowScreen(targetScreen, true, payload);
            }
        }

        public void ReloadCurrentScreen()
        {
            // Requires a current screen; the same instance is hidden and shown again with no
            // transition and no history change.
            _currentScreen.Hide(() =>
            {
                _currentScreen.Show();
            });
        }

        public bool ShowPrevScreen(bool useFade = true) 
        {
            // Pops until an entry differs from the shown screen, discarding equal ones. E.g. stack
            // [Bank, Garage] with Bank shown pops Bank, then loads Garage and returns true,
            // leaving the stack empty. saveInHistory is false so going back does not push the
            // screen being left.
            while (_prevScreensStack.Count > 0)
            {
                Screens prevScreenType = _prevScreensStack.Pop();
                if (!prevScreenType.ToString().Equals(currentScreen.name))
                {
                    LoadUIScreen(prevScreenType.ToString(), null, false);
                    return true;
                }
            }
			return false;
        }

        public string GetPrevScreenName()
        {
            var scr = GetPrevScreen();
            // A Screens? with a value formats as the enum name, e.g. Garage.
            return scr.HasValue ? scr.ToString() : string.Empty;
        }

        public Screens? GetPrevScreen() 
        {
            // Stack enumeration runs from the top down, so this peeks at what ShowPrevScreen would
            // load without popping anything.
            foreach (Screens prevScreenType in _prevScreensStack)
            {
                if (!prevScreenType.ToString().Equals(currentScreen.name))
                {
                    return prevScreenType;
                }
            }
            return null;
        }

        public Screens? GetCurrentScreenType()
        {
            return currentScreen != null ? currentScreen.ScreenType : (Screens?)null;
        }

        public void RegisterScreen(UIScreen screen)
        {
            // worldPositionStays false keeps the screen's local layout under the manager; the
            // lookup right after Instantiate in LoadUIScreenCoroutine finds a new screen only once
            // it has been added here.
            screen.transform.SetParent(transform, false);
            _loadedScreens.Add(screen);
        }

        public void UnregisterScreen(UIScreen screen)
        {
            _loadedScreens.Remove(screen);
        }

        private void ShowScreen(Screens targetScreen, bool useFade, Dictionary<string, string> payload = null)
        {
            LoadUIScreen(targetScreen.ToString(), null, true, payload);
        }

        private UIScreen FindScreen(string screenName)
        { 
            // Exact, case-sensitive name match; null when no such screen is held.
            return _loadedScreens.Find((UIScreen sc) => { return sc.name.Equals(screenName); });
        }

        private void Load3DScreen(UIScreen parent)
        {
            // Only screens implementing I3DScreenContainer have a 3D scene; one already held is
            // reused and announced, otherwise its prefab is instantiated from UI/Screens under the
            // name the screen gives.
            I3DScreenContainer screenCont = parent as I3DScreenContainer;
            if (screenCont != null)
            {
                UI3DScreen loaded = _UI3DScenes.Find((UI3DScreen sc) => { return String.Compare(sc.name, screenCont.Get3DSceneName()) == 0; });
                if (loaded != null)
                {
                    onUI3DScreenLoaded(loaded);
                }
                else
                {
                    Instantiate(Resources.Load("UI/Screens/" + screenCont.Get3DSceneName()) as GameObject);
                }
            }
        }

        private IEnumerator InitScreens()
        {
            // With caching, the fade overlay is set to alpha 1, then each always-cached screen is
            // loaded as an additive scene named <name>Screen, shown for a frame and hidden, so it
            // stays held for reuse. The frame waits give the scene load and each Show and Hide
            // time to take effect.
            if (_useCaching)
            {
                MenuContext.CoreGameUI.UIRoot.FadeInOutController.SetAlpha(1f);

                for (int i = 0; i < _alwaysCached.Count; i++)
                {
                    var sc = _alwaysCached[i];
                    string targetScreenName = sc.ToString();

                    SceneManager.LoadScene(targetScreenName + "Screen", LoadSceneMode.Additive);
                    yield return new WaitForEndOfFrame();

                    UIScreen loadedScreen = FindScreen(targetScreenName);
                    Load3DScreen(loadedScreen);
                    loadedScreen.Show();
                    yield return new WaitForEndOfFrame();
                    loadedScreen.Hide();
                    yield return new WaitForEndOfFrame();
                }
            }

            // The first screen is picked in this order: results of a finished battle, a pending
            // automatch, a deeplink campaign, important news, otherwise the garage.
            if (MatchLogger.info != null && MatchLogger.info.battleCompleted)
            {
                ShowScreen(Screens.PostCombat, false);
            }
            else if (Player.AutomatchEnabled)
            {
                // Gives Back from matchmaking a target when there is no history yet.
                if (_prevScreensStack.Count == 0)
                {
                    _prevScreensStack.Push(Screens.Garage);
                }
                // Cleared so the automatch is entered only once.
                Player.AutomatchEnabled = false;
                MenuContext.MatchmakingController.GameModes = MenuContext.AvailableModesService.AvailableGameModes;
                ShowScreen(Screens.Matchmaking, false);
            }
            else if (ApplicationContext.DeeplinkingService.HasReattributionCampaign)
            {
                ApplicationContext.DeeplinkingService.ShowTargetScreen();
            }
            else if (Player.NewsAvailable && !String.IsNullOrEmpty(MenuContext.NewsManager.ImportantNewsId))
            {
                ShowScreen(Screens.Inbox, false);
            }
            else
            {
                ShowScreen(Screens.Garage, false);
            }
        }

        private void ScreenShown(UIScreen newScreen)
        {
            // Runs after the fade-in ends, which is where InTransition goes false;
            // _transitionRunning may already have been cleared earlier, when the load coroutine
            // finished.
            MailMessenger.AddMessageToInbox(new Game.Mail.ScreenChangedMessage(newScreen));
            InTransition = false;
            if (OnScreenShown != null)
            {
                OnScreenShown(newScreen);
            }
        }

        private IEnumerator LoadUIScreenCoroutine(string targetScreenName, bool saveInHistory, Dictionary<string, string> payload = null)
        {
            if (_currentScreen != null)
            {
                // The screen being left is remembered only for forward navigation and only if it
                // opts in.
                if (saveInHistory && _currentScreen.IsSavedInHistory())
                {
                    _prevScreensStack.Push(_currentScreen.ScreenType);
                }

                Screens logoutScreenType = _currentScreen.ScreenType;

                // Kept screens are hidden and deactivated so FindScreen reuses them later; others
                // are closed.
                if (_useCaching || _alwaysCached.Contains(logoutScreenType))
                {
                    _currentScreen.Hide(null, deactivate: true);
                }
                else
                {
                    _currentScreen.Close();
                }

                DestroyResourcePanel();
            }

            // Runs after the old screen is closed so assets only it used can be freed before the
            // new screen loads.
            yield return Resources.UnloadUnusedAssets();

            // Load ui scene
            UIScreen loadedScreen = FindScreen(targetScreenName);

            // Not held yet: the prefab is loaded asynchronously from UI/Screens/<name>, polled
            // once per frame until ready, then instantiated.
            if (loadedScreen == null)
            {
                yield return new WaitForEndOfFrame();

                ClientProps clientProps = ApplicationContext.QualityService.GetClientProps();
                string screenPath = "UI/Screens/" + targetScreenName;

                ResourceHolder resourceRequest = ApplicationContext.ResourcesService.LoadAsync(screenPath, null, gameObject);
                while (!resourceRequest.IsLoaded)
                {
                    yield return new WaitForEndOfFrame();
                }

                GameObject go = Instantiate(resourceRequest.Resource) as GameObject;
                // Unity suffixes instance names with (Clone); trimming it lets FindScreen's exact
                // match against the enum name succeed.
                go.name = go.name.SafeRemoveCloneSubstring();

                loadedScreen = FindScreen(targetScreenName);

                Load3DScreen(loadedScreen);
                yield return new WaitForEndOfFrame();
            }

            // The panel of the screen left was destroyed, so a screen reused from the cache gets
            // its panel again too.
            CreateResourcePanel(loadedScreen);

            _currentScreen = loadedScreen;
            // Deactivated before Show, so a reused screen and a fresh one both start from the same
            // inactive state.
            loadedScreen.gameObject.SetActive(false);
            loadedScreen.Payload = payload;

            // Fade-in starts only once Show completes, and ScreenShown runs only when the fade-in
            // ends; ScreenFadeInStartedMessage is posted as the fade begins.
            loadedScreen.Show(() =>
            {
                MenuContext.CoreGameUI.UIRoot.FadeInOutController.StartFadeIn(() =>
                {
                    ScreenShown(loadedScreen);
                });
                MailMessenger.AddMessageToInbox(new ScreenFadeInStartedMessage(loadedScreen));
            });
        }

        private IEnumerator ScreensTransitionCoroutine(string targetScreenName, bool saveInHistory, Action onFinished, Dictionary<string, string> payload = null)
        {

            if (OnScreenChangeStarted != null)
            {
                OnScreenChangeStarted(null);
            }

            // The view is frozen before anything is torn down, so the swap happens behind it.
            yield return StartCoroutine(MenuContext.CoreGameUI.UIRoot.FadeInOutController.FreezeScreen());

            yield return StartCoroutine(LoadUIScreenCoroutine(targetScreenName, saveInHistory, payload));

            // Runs once the load coroutine ends, which may be before the new screen's fade-in
            // finishes.
            if (onFinished != null) { onFinished(); }
        }

        void LoadUIScreen(string targetScreenName, Action onLoaded, bool saveInHistory, Dictionary<string, string> payload = null)
        {
            // Requests during a running transition are dropped, not queued, and the caller gets no
            // signal.
            if (_transitionRunning != null)
            {
                return;
            }

            InTransition = true;
            _transitionRunning = StartCoroutine(ScreensTransitionCoroutine(targetScreenName, saveInHistory, () =>
            {
                if (onLoaded != null) { onLoaded(); }
                // Cleared when the transition coroutine ends, which reopens LoadUIScreen to new
                // requests.
                _transitionRunning = null;
            }, payload));
        }

        public bool InTransition { get; private set; }


        public void Push3DScreen(UI3DScreen screen)
        {
            // Pushed scenes start inactive; Pop3DScreen reactivates the scene and stops tracking
            // it.
            screen.gameObject.SetActive(false);
            _UI3DScenes.Add(screen);
            if (onUI3DScreenLoaded != null)
            {
                onUI3DScreenLoaded(screen);
            }
        }

        public void Pop3DScreen(UI3DScreen screen)
        {
            screen.gameObject.SetActive(true);
            _UI3DScenes.Remove(screen);
        }

        public T Get3DScreen<T>() where T : UI3DScreen
        {
            // First held scene of type T, or null.
            T result = _UI3DScenes.Find((UI3DScreen sc) => { return sc is T; }) as T;
            return result;
        }

        /// <summary>
        /// Suspension has two steps: PresuspendScreen suspends the resource panel and SuspendScreen
        /// deactivates the current screen; UnsuspendScreen undoes both.
        /// </summary>
        public void PresuspendScreen()
        {
            if (_resourcePanel != null)
            {
                _resourcePanel.Suspend();
            }
        }

        public void SuspendScreen()
        {
            if (currentScreen != null)
            {
                currentScreen.gameObject.SetActive(false);
            }
        }

        public void UnsuspendScreen()
        {
            if (currentScreen != null)
            {
                currentScreen.gameObject.SetActive(true);
            }
            
            if (_resourcePanel != null)
            {
                _resourcePanel.Unsuspend();
            }
        }

        #region Resource Panel

        private void CreateResourcePanel(UIScreen screen)
        {
            // A screen without ResourcePanelSettings is shown with no panel. SetAsLastSibling
            // moves the panel container last among its siblings, so it draws on top of them.
            if (screen.ResourcePanelSettings != null)
            {
                DestroyResourcePanel();
                _resourcePanel = ResourcePanelFactoryUtils.Create(screen.ResourcePanelSettings, screen);
                _resourcePanel.SetParent(_rectTransform);
                _rectTransform.SetAsLastSibling();
            }
        }

        private void DestroyResourcePanel()
        {
            if (_resourcePanel != null)
            {
                Destroy(_resourcePanel.gameObject);
            }
        }

        #endregion
    }
}
