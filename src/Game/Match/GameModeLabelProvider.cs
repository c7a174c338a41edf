/*
 * Shows a panel with the localized name of the current match's game mode and hides it once the
 * match starts or a player actor appears.
 */
using Game.Actor;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Match {
  public class GameModeLabelProvider : MonoBehaviour {
    [SerializeField]
    private GameObject _gameModePanel;
    [SerializeField]
    private Text _gameModeName;

    private void Awake() {
      var imatch = Match.instance;
      // Without a match, the panel is hidden at once and no event is subscribed.
      if (imatch == null) {
        OnMatchStarted();
        return;
      }

      _gameModePanel.SetActive(true);
      _gameModeName.text = Game.Localization.Localization.GetText(ModeNamingUtils.GetModeLocalizationKey(imatch.GameMode), true);

      // A match that has not started waits for MatchStartedEvent; a started one without a player
      // actor waits for InstanceChangedEvent.
      if (imatch.matchState == MatchState.None) {
        imatch.MatchStartedEvent += OnMatchStarted;
      }
      else if (PlayerActor.instance == null) {
        PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
      } else {
        OnPlayerActorChanged(PlayerActor.instance);
      }
    }

    private void OnDestroy() {
      if (Match.instance != null) {
        Match.instance.MatchStartedEvent -= OnMatchStarted;
      }
      PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
    }

    private void OnMatchStarted() {
      _gameModePanel.SetActive(false);
    }

    private void OnPlayerActorChanged(IActor actor) {
      _gameModePanel.SetActive(false);
    }
  }
}
