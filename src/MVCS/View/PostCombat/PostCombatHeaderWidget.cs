/*
 * Shows the post-combat header: the result block, a details line and team deathmatch scores. Show
 * activates the root, refreshes the headers and subscribes to mail, so score change messages
 * update the TDM texts while the header is shown. Hide unsubscribes before deactivating.
 * SetPercentage must be called before the headers are refreshed, because the bonus value is read
 * only when the details text is rebuilt.
 */
using BattleMechs.Client.Message.Battle.Event;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Match;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
	public class PostCombatHeaderWidget : MonoBehaviour, IMailSubscriber<TDMScoreChangeMessage>
	{
		[SerializeField] private GameObject _root;
		[SerializeField] private PostCombatHeaderResultData _resultDataBlock;
		[SerializeField] private Text _detailsText;

		[Header("TDM fields")]
		[SerializeField] private Text _enemyTDMScore;
        [SerializeField] private Text _allyTDMScore;
		[SerializeField] private GameObject _scoreTDMBackground;

		[Header("Snapshot fields")]
		[SerializeField] private bool _isSnapshot;

		private const string KeyWinDetails  = "hangar/postcombat/victory_bonus_text";
		private const string KeyDuelTitle   = "duel/duel_title";

		/// <summary>
		/// Victory bonus value for the win details text. It stays at 0 until SetPercentage is
		/// called.
		/// </summary>
		private int _percentage;

		public void Show()
		{
			_root.SetActive( true );
			UpdateHeaders();
			MailMessenger.Subscribe( this );
		}

		public void Hide()
		{
			MailMessenger.Unsubscribe( this );
			_root.SetActive( false );
		}
		
		public void UpdateHeaders()
		{
			_resultDataBlock.SetData();
			UpdateWinDetailsText();
		}
		
		public void SetPercentage( int percentage )
		{
			_percentage = percentage;
		}

		public void UpdateTDMScores()
		{
			// Only this method turns the score background on; Show does not.
			_scoreTDMBackground.SetActive( true );
			SetTDMScores( MatchUIUtils.GetTDMScore(ApplicationContext.MatchStorage.LastMatchInfo) );
		}
		
		public void MailReceived( TDMScoreChangeMessage message )
		{
			SetTDMScores( message.Score );
			// The message is marked read only after the new scores are applied.
			MailMessenger.MarkMessageAsRead( message );
		}
		
		private void SetTDMScores( TDMScore score )
		{
			_allyTDMScore.TrySetText( score.Allies.ToString() );
			_enemyTDMScore.TrySetText( score.Enemies.ToString() );
		}

		private void UpdateWinDetailsText()
		{
			// Duel is checked first, so a duel win shows the duel title rather than the bonus
			// text.
			if( ApplicationContext.MatchStorage.LastMatchInfo.MmType == MatchMakingType.Duel )
			{
				_detailsText.text = Localization.GetText( KeyDuelTitle, false );
			}
			else if( ApplicationContext.MatchStorage.LastMatchInfo.battleResult != null &&
					 ApplicationContext.MatchStorage.LastMatchInfo.battleResult.Result == BattleResult.Win && !_isSnapshot )
			{
				// The bonus is rounded up by the big-value formatter. Snapshot copies of the
				// header fall through to the branch that hides the text.
				_detailsText.text = string.Format( Localization.GetText( KeyWinDetails, false ), UIUtils.GetStringForBigValues( _percentage, UIUtils.RoundRule.Ceiling ) );
			}
			else
			{
				// The text is deactivated rather than cleared, and the other two branches set only
				// its text, not its active state.
				_detailsText.TrySetActive( false );
			}
		}
	}
}
