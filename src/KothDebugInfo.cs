/*
 * Debug panel for a King of the Hill match showing both teams' scores against the target and the
 * zone pool state. Start disables the object unless the current match is a KingOfTheHillMatch,
 * then subscribes to mail and to the model's score event; scores from the friendly team go to one
 * text and every other team to the other.
 */
using Game.Mail;
using Game.UI;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Game.Match;

public class KothDebugInfo : MonoBehaviour, Game.Mail.IMailSubscriber<Game.Mail.ZonePoolStateChangedMessage>, Game.Mail.IMailSubscriber<Game.Mail.KingOfTheHillMatchConnectedMessage>
{
	[SerializeField]
	private GameObject _statPanel;
	[SerializeField]
	private Text _friendScores;
	[SerializeField]
	private Text _enemyScores;
	[SerializeField]
	private Text _beaconState;

	private Game.Match.KingOfTheHillMatch _match;

	private int _friendlyTeamId;
    /// <summary>
    /// Zero until the match-connected message arrives, so earlier scores show "/0".
    /// </summary>
    private int _maxScore;

    private const string FriendScorePattern = "Friend score: {0}/{1}";
	private const string EnemyScorePattern = "Enemy score: {0}/{1}";
	/// <summary>
	/// Pool state with two decimals, e.g. 0.456 shows 0.46.
	/// </summary>
	private const string BeaconStatePattern = "Beacon state: {0:0.00}";

	public void MailReceived(ZonePoolStateChangedMessage message)
	{
		_beaconState.text = string.Format(BeaconStatePattern, message.ZoneController.PoolState);
	}

    public void MailReceived(KingOfTheHillMatchConnectedMessage message)
    {
        _maxScore = _match.KingOfTheHillTargetScores;
        if (_match.KingOfTheHillModel != null)
        {
            // Removing first keeps a single subscription; removing a handler that is not attached
            // does nothing, and a new delegate to the same method matches the old one.
            _match.KingOfTheHillModel.TeamScoreChangedEvent -= new System.Action<int, int>(TeamScoreChanged);
            _match.KingOfTheHillModel.TeamScoreChangedEvent += new System.Action<int, int>(TeamScoreChanged);
        }
    }

    public void ShowHideStats()
	{
		_statPanel.SetActive(!_statPanel.IsActive());
	}

    private void Start()
    {
        _match = Game.Match.Match.instance as Game.Match.KingOfTheHillMatch;
        if (_match == null)
        {
            gameObject.SetActive(false);
            return;
        }
        MailMessenger.Subscribe<ZonePoolStateChangedMessage>(this);
        MailMessenger.Subscribe<KingOfTheHillMatchConnectedMessage>(this);
        if (_match.KingOfTheHillModel != null)
        {
            // Scores update if the model exists at Start; a model created later is hooked when the
            // match-connected message arrives.
            _match.KingOfTheHillModel.TeamScoreChangedEvent += new System.Action<int, int>(TeamScoreChanged);
        }
        // The friendly team is fixed when Start runs.
        _friendlyTeamId = ((Game.Match.ITeamMatch)_match).team.index;
    }

    private void TeamScoreChanged(int teamIdx, int score)
    {
        if (teamIdx == _friendlyTeamId)
		{
			_friendScores.text = string.Format(FriendScorePattern, score, _maxScore);
		}
		else
		{
			_enemyScores.text = string.Format(EnemyScorePattern, score, _maxScore);
		}
	}
	
	private void OnDestroy()
	{
        MailMessenger.Unsubscribe<ZonePoolStateChangedMessage>(this);
        MailMessenger.Unsubscribe<KingOfTheHillMatchConnectedMessage>(this);
        // Start may have returned before finding a match, so _match can be null here.
        if (_match != null && _match.KingOfTheHillModel != null)
        {
            _match.KingOfTheHillModel.TeamScoreChangedEvent -= new System.Action<int, int>(TeamScoreChanged);
        }
    }
}
