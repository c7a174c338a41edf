/*
 * Top-level battle HUD controller. In Start it listens for the match finishing and for battle
 * views appearing or the last one disappearing. It shows the spawn UI at once, or waits for
 * ConnectedEvent when the match is a network match whose available mech is not loaded yet, and it
 * labels the menu button with an "ESC" keyboard hint. Per-frame input and cursor handling go to a
 * nested update strategy chosen in Awake. A finished match hides the HUD and menu button and shows
 * the cursor, and OnDestroy removes the handlers and shows the cursor too.
 */
using Game.Actor;
using Game.Core;
using Game.Match;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class GameplayUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _hud;

    [SerializeField]
    private GameObject _menuButton;

    /// <summary>
    /// Set to AndroidUpdateStrategy in Awake. Update and OnApplicationFocus forward to it.
    /// </summary>
    private IGameplayUiUpdateStrategy _gameplayUiUpdateStrategy;

    private INetworkMatch _match;

    private void Awake()
    {
        _gameplayUiUpdateStrategy = new AndroidUpdateStrategy(); 
    }

    protected void Start()
    {
        if (Game.Match.Match.instance != null)
        {
            Game.Match.Match.instance.MatchFinishedEvent += OnMatchFinished;
        }

        MatchContext.BattleViewsNavigator.OnViewAppeared += ViewAppeared;
        MatchContext.BattleViewsNavigator.OnLastViewDisappeared += LastViewDisappeared;

        // _match is kept so OnDestroy can remove the ConnectedEvent handler. It is null when the
        // match is not an INetworkMatch, and in that case the spawn UI shows immediately.
        _match = Game.Match.Match.instance as INetworkMatch;
        if (_match != null && !_match.IsAvailableMechLoaded)
        {
            _match.ConnectedEvent += ShowSpawn;
        }
        else
        {
            ShowSpawn();
        }

        var buttonComponent = _menuButton.GetComponentInChildren<Button>();
        if (buttonComponent != null)
        {
            KeyboardLabelProvider.CreateKeyboardLabel("ESC", buttonComponent.transform, new Vector3(-15f, -45f));
        }
    }

    private void Update()
    {
        _gameplayUiUpdateStrategy.Update();
    }

    private void OnApplicationFocus(bool state)
    {
        _gameplayUiUpdateStrategy.UpdateApplicationFocus(state);

        if (!state && !Cursor.visible)
        {
            Cursor.visible = true;
        }
    }

    private void OnDestroy()
    {
        if (Game.Match.Match.instance != null)
        {
            Game.Match.Match.instance.MatchFinishedEvent -= OnMatchFinished;
        }

        if (_match != null)
        {
            _match.ConnectedEvent -= ShowSpawn;
        }

        if (MatchContext.BattleViewsNavigator != null)
        {
            MatchContext.BattleViewsNavigator.OnViewAppeared -= ViewAppeared;
            MatchContext.BattleViewsNavigator.OnLastViewDisappeared -= LastViewDisappeared;
        }

        ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.Cursor.Visible = true;
    }

    public void ShowPause()
    {
        MatchContext.BattleViewsNavigator.Show<BattleMenuView>();
    }

    private void ShowSpawn()
    {
        MatchContext.SpawnService.ShowSpawnIfPossible();
    }

    private void OnMatchFinished(MatchState newMatchState, MatchState prevMatchState)
    {
        SetHudVisible(false);
        ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.Cursor.Visible = true;
    }

    private void SetHudVisible(bool value)
    {
        _hud.SetActive(value);
        _menuButton.SetActive(value);
    }

    private void ViewAppeared(IBattleView sender)
    {
        // Each view that appears decides, through IsMenuAccessible, whether the menu button stays
        // visible. Once the last view closes, the button always comes back.
        _menuButton.SetActive(sender.IsMenuAccessible());
    }

    private void LastViewDisappeared(IBattleView sender)
    {
        _menuButton.SetActive(true);
    }

    private class StandaloneUpdateStrategy : IGameplayUiUpdateStrategy
    {
        bool _app_focused = true;

        public void Update()
        {
            // The cursor is locked only when the app is focused, the match is InProgress, no
            // battle view is visible and a player exists. The lock state is written only when it
            // differs from that result.
            bool battle_state = _app_focused
                                && Game.Match.Match.instance.matchState == MatchState.InProgress
                                && !MatchContext.BattleViewsNavigator.AnyViewVisible()
                                && PlayerActor.instance != null;

            if (battle_state != (Cursor.lockState == CursorLockMode.Locked))
                Cursor.lockState = (battle_state) ? CursorLockMode.Locked : CursorLockMode.None;

            if (Input.GetButtonDown("Menu"))
            {
                MatchContext.BattleViewsNavigator.HandleBackClick();
            }
        }

        public void UpdateApplicationFocus(bool focus)
        {
            _app_focused = focus;
        }
    }

    private class BuildMoviesUpdateStrategy : IGameplayUiUpdateStrategy
    {
        public void Update()
        {
            if (Input.GetButtonDown("Cancel") || Input.GetKeyDown(KeyCode.Escape))
            {
                MatchContext.BattleViewsNavigator.HandleBackClick();
            }
        }

        public void UpdateApplicationFocus(bool focus)
        {
        }
    }
    
    private class AndroidUpdateStrategy : IGameplayUiUpdateStrategy
    {
        public void Update()
        {
            // With a hardware QWERTY keyboard, the native cursor is visible exactly while any
            // battle view is visible, and "Menu" acts as back. Without one, "Cancel" or the Escape
            // key triggers back.
            if (ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.HasQwertyKeyboard)
            {
                bool password_input = MatchContext.BattleViewsNavigator.AnyViewVisible();
                ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.Cursor.Visible = password_input;

                if (Input.GetButtonDown("Menu"))
                {
                    MatchContext.BattleViewsNavigator.HandleBackClick();
                }
            }
            else if (Input.GetButtonDown("Cancel") || Input.GetKeyDown(KeyCode.Escape))
            {
                MatchContext.BattleViewsNavigator.HandleBackClick();
            }
        }

        public void UpdateApplicationFocus(bool focus)
        {
        }
    }

    private interface IGameplayUiUpdateStrategy
    {
        void Update();
        void UpdateApplicationFocus(bool focus);
    }
}
