/*
 * Base for match-end UI. While alive, it subscribes to the current match's finish event, and it
 * gives subclasses helpers to show a result, play a sound or leave the match. Subclasses override
 * MatchFinished to react and ShowMessage to run the display as a coroutine. TryShowMessage hides
 * the team block, then either posts a join-timeout mail or starts that coroutine.
 */
using System.Collections;
using Game.Core;
using Game.Match;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;
using static KOHGame;


public class BaseMatchFinishMessage : MonoBehaviour
{
	[SerializeField]
	protected GameObject _teamBlock;
	[SerializeField]
	protected float _showMessageTimeout;
	[SerializeField]
	protected float _leaveTimeout;
	
	void Awake()
	{
		if (Match.instance != null)
		{
			Match.instance.MatchFinishedEvent += MatchFinished;
		}
	}

	void OnDestroy()
	{
		if (Match.instance != null)
		{
			Match.instance.MatchFinishedEvent -= MatchFinished;
		}
	}

	public void OnClick()
	{
		Leave();
	}

	protected virtual void MatchFinished(MatchState newMatchState, MatchState prevMatchState)
	{
	}

	protected virtual IEnumerator ShowMessage(MatchState newMatchState, FinishReason finishReason)
	{
		yield return null;
	}

	protected void Leave(LeaveMatchReason reason = LeaveMatchReason.match_finish_message)
	{
		// Does nothing when no match exists, so a click after the match is gone is ignored.
		if (Match.instance != null)
		{
			Match.instance.LeaveMatch("Menu", 0, reason);
		}
	}

	protected void TryShowMessage(MatchState newMatchState, FinishReason reason)
	{
		_teamBlock.SetActive(false);
		// Connection problems produce an inbox message in place of the finish display, and
		// ShowMessage is not started.
		if (newMatchState == MatchState.ConnectionIssues)
		{
			MailMessenger.AddMessageToInbox(new MatchJoinTimeoutMessage());
		}
		else
		{
			StartCoroutine(ShowMessage(newMatchState, reason));
		}
	}


	protected void PlaySound(BattleSoundType soundType)
	{
		MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(soundType));
	}
}
