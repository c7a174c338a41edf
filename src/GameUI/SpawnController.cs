/*
 * Links the spawn panel to the match's spawn and autospawn services. Init hooks up the panel
 * events, the player-actor change event and the mail subscriptions, registers the panel with the
 * views navigator and this presenter with the spawn service, and then hides the panel; Terminate
 * removes the subscriptions and deregisters the presenter. A garage load fills the panel with the
 * current preset's actors once, while a preset change refills it every time. A slot picked on the
 * panel and a finished autospawn countdown both go through SpawnRobot to the spawn service.
 */
using Game.Core;
using Game.Mail;
using JetBrains.Annotations;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// Mail messages that carry no data and are stored as immediate notifications.
    /// </summary>
    [UsedImplicitly]
    public class MechWasDestroyedWhileSpawnPanelActive : MailMessage
    {
        public MechWasDestroyedWhileSpawnPanelActive() : base(StorageType.IMMEDIATE_NOTIFICATION)
        {
        }
    }
    [UsedImplicitly]
    public class BeaconWasStolenWhileSpawnPanelActive : MailMessage
    {
        public BeaconWasStolenWhileSpawnPanelActive() : base(StorageType.IMMEDIATE_NOTIFICATION)
        {
        }
    }
    
    public class SpawnController : IBattlePresenter, IMailSubscriber<MatchGarageLoadedMessage>, IMailSubscriber<PresetChangedMailMessage>, IMailSubscriber<AutoSpawnTimeChanged>, IMailSubscriber<AutoSpawnCountdownFinished>
    {
        private readonly ISpawnPanel _spawnPanel;
        private Coroutine _showSpawnPanelCoroutine;
        private bool _spawnPanelActive;

        public SpawnController(ISpawnPanel spawnPanel)
        {
            _spawnPanel = spawnPanel;
        }

        public void MailReceived(MatchGarageLoadedMessage message)
        {
            MailMessenger.MarkMessageAsRead(message);
            
            // Until the match has an available mech loaded and mechs for initial selection, the
            // message is only marked read and the subscription stays, so a later garage-loaded
            // message can try again.
            if (!Game.Match.Match.instance.IsAvailableMechLoaded || !Game.Match.Match.instance.HasMechsForInitialSelection)
            {
                return;
            }

            MatchContext.SpawnService.MatchGarageLoadedMessage(message);
            // The second argument is true only when autospawn does not need to be launched.
            _spawnPanel.SetActors(SpawnPanelUtilities.GetCurrentPresetGarage(), !SpawnPanelUtilities.NeedLaunchAutospawn); 
            MatchContext.AutoSpawnService.SetActorsCount(SpawnPanelUtilities.GetCurrentPresetGarage().Count);
            // Unsubscribing after the first fill means later garage loads are ignored, and
            // SpawnRobot does the same, so a garage load after a spawn cannot refill the panel.
            MailMessenger.Unsubscribe<MatchGarageLoadedMessage>(this);
        }

        public void MailReceived(PresetChangedMailMessage message)
        {
            // Preset changes always pass true and skip the loaded-mech checks that gate the
            // garage-loaded path.
            _spawnPanel.SetActors(SpawnPanelUtilities.GetCurrentPresetGarage(), true);
            MatchContext.AutoSpawnService.SetActorsCount(SpawnPanelUtilities.GetCurrentPresetGarage().Count);
        }

        #region IBattlePresenter

        public void Init()
        {
            _spawnPanel.RobotSelectedEvent += SpawnRobot;
            _spawnPanel.ActiveBuffsClickedEvent += ActiveBuffsClicked;
            _spawnPanel.CancelSpawnPrepareEvent += CancelSpawnPrepare;
            _spawnPanel.CancelPointSelectEvent += CancelPointSelect;

            _spawnPanel.OnShowed += Showed;
            _spawnPanel.OnHided += Hided;

            Game.Actor.PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;

            MailMessenger.Subscribe<MatchGarageLoadedMessage>(this);
            MailMessenger.Subscribe<PresetChangedMailMessage>(this);

            MailMessenger.Subscribe<AutoSpawnTimeChanged>(this);
            MailMessenger.Subscribe<AutoSpawnCountdownFinished>(this);
            
            // The cancel button starts disabled and OnPlayerActorChanged enables it only while a
            // player actor exists.
            _spawnPanel.SetCancelButtonState(false);

            MatchContext.BattleViewsNavigator.Register(_spawnPanel);
            MatchContext.SpawnService.RegisterSpawnPanelPresenter(this);
            _spawnPanel.Hide();
        }

        public void Terminate()
        {
            MailMessenger.Unsubscribe<MatchGarageLoadedMessage>(this);
            MailMessenger.Unsubscribe<PresetChangedMailMessage>(this);
            MailMessenger.Unsubscribe<AutoSpawnTimeChanged>(this);
            MailMessenger.Unsubscribe<AutoSpawnCountdownFinished>(this);
            Game.Actor.PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;

            _spawnPanel.OnShowed -= Showed;
            _spawnPanel.RobotSelectedEvent -= SpawnRobot;
            _spawnPanel.CancelSpawnPrepareEvent -= CancelSpawnPrepare;
            _spawnPanel.CancelPointSelectEvent -= CancelPointSelect;            
            _spawnPanel.ActiveBuffsClickedEvent -= ActiveBuffsClicked;

            // The null check lets teardown run when no spawn service exists.
            if (MatchContext.SpawnService != null)
            {
                MatchContext.SpawnService.RegisterSpawnPanelPresenter(null);
            }
        }

        #endregion

        #region _spawnPanel callbacks

        private void OnPlayerActorChanged(Game.Actor.IActor actor)
        {
            _spawnPanel.SetCancelButtonState(actor != null);
        }

        private void SpawnRobot(int slot)
        {
            // Dropping the garage subscription here keeps a late garage-loaded message from
            // refilling the panel after a slot has been chosen.
            MailMessenger.Unsubscribe<MatchGarageLoadedMessage>(this);
            MatchContext.SpawnService.SlotSelected(slot);
        }

        private void ActiveBuffsClicked()
        {
            MatchContext.BattleViewsNavigator.Show<ActiveBuffsView>();
        }

        private void CancelPointSelect()
        {
            MatchContext.SpawnService.CancelPointSelect();
        }

        private void CancelSpawnPrepare()
        {
            // A cancel of spawn preparation is passed on only while a player actor exists.
            if (Game.Actor.PlayerActor.instance == null)
                return;

            MatchContext.SpawnService.CancelSpawnPrepare();
        }

        #endregion

        #region ISpawnPanelPresenter

        private void Showed(object sender, System.EventArgs e)
        {
            _spawnPanel.DidEnterForeground();
        }

        private void Hided(object sender, System.EventArgs e)
        {
        }

        public bool IsSpawnPanelOnScreen()
        {
            // Only a concrete SpawnPanel can report visibility; any other ISpawnPanel
            // implementation counts as not on screen, so HidePanel does nothing for it.
            return _spawnPanel as SpawnPanel != null && (_spawnPanel as SpawnPanel).gameObject.GetActive();
        }

        public void HidePanel()
        {
            if (IsSpawnPanelOnScreen())
            {
                _spawnPanel.Hide();
            }
        }

        #endregion
        
        #region subscribe/unsubscribe spawn panel

        public void MailReceived(AutoSpawnTimeChanged message)
        {
            _spawnPanel.SetAutospawnTimer(message.Slot, message.AutospawnAt);
        }

        public void MailReceived(AutoSpawnCountdownFinished message)
        {
            // A finished countdown spawns the slot just as a manual pick does, including dropping
            // the garage subscription.
            SpawnRobot(message.Slot);
        }
        
        #endregion        
    }
}
