/*
 * Enables or disables a start-battle button for squad or duel matchmaking and shows a localized
 * hint while it is off. For a squad, Awake checks for an active squad led by the player. For a
 * duel, Awake checks for a Queue or TeamLeader role and whether the ready flag can be set.
 * OnSateChanged turns that into ChangeButtonState, which sets interactivity, tint, text colours
 * and the hint together.
 */
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

public class StartBattleButton : MonoBehaviour {
	public enum MatchMakingType {
		Squad,
		Duel
	}

	[SerializeField]
	private Image _buttonImage;
	[SerializeField]
	private Text _gotoBattleText;
	[SerializeField]
	private Text _inactiveText;
	[SerializeField]
	private Button _gotoBattleButton;
	[SerializeField]
	private Color32 _activeTextColor;
	[SerializeField]
	private Color32 _inactiveTextColor;
	[SerializeField]
	private MatchMakingType _mmType;

    private readonly Color _normalColor = Color.white;
	private readonly Color _inactiveColor = new Color(1f, 1f, 1f, 0.7f);
	private readonly string MemberLocTag = "squad/squadwindow_button_startbattle_description";
	private readonly string NoSecondTeamLocTag = "duel/duelwindow_startduelbutton/opponentlabel";

	protected void Awake() {
		if (_mmType == MatchMakingType.Duel) {
			if (DuelManager.HasValidDuel)
			{
				bool isLeader = PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.Queue || PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.TeamLeader;
				OnSateChanged(isLeader, PlayerContext.DuelManager.CanSetReadyFlag);
			} else
			{
				OnSateChanged(false, false);
			}
		} else {
			OnSateChanged(SquadManager.HasActiveSquad && PlayerContext.SquadManager.Squad.IsLeader(Player.id));
		}

	}

	public void OnSateChanged(bool isLeader) {
		// The one-flag form treats a squad leader as able to start, so only non-leaders see the
		// member hint.
		ChangeButtonState(isLeader, MemberLocTag);
	}

	public void OnSateChanged(bool isLeader, bool canGoToBattle) {
		if (isLeader) {
			// A duel leader who cannot start yet gets the opponent hint; a non-leader always gets
			// the member hint.
			ChangeButtonState(canGoToBattle, NoSecondTeamLocTag);
		} else {
			ChangeButtonState(false, MemberLocTag);
		}
	}

	private void ChangeButtonState(bool isActive, string inactiveText)
    {
		_inactiveText.gameObject.SetActive(!isActive);
		_gotoBattleButton.interactable = isActive;
		_buttonImage.color = isActive ? _normalColor : _inactiveColor;
		Color32 textColor = isActive ? _activeTextColor : _inactiveTextColor;
		_gotoBattleText.color = textColor;
		_inactiveText.color = textColor;
		// The hint text is set even while hidden, so the text stays current for both states.
		_inactiveText.text = Localization.GetText(inactiveText);
	}
}
