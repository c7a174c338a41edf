/*
 * Lists battle rewards when a match result arrives. Start hides the window and subscribes to the
 * current match logger's battleResultRecievedEvent, or, when no logger exists yet, waits for a
 * LoggerChangedMailMessage carrying one. Each result reactivates the window and adds one
 * BattleRewardUILine per reward.
 */
using Game.Logger;
using Game.Mail;
using UnityEngine;

public class MatchInfoWindow : MonoBehaviour, IMailSubscriber<LoggerChangedMailMessage>
{
	public GameObject infoLinePrefab;

	public GameObject rewardLineContainer;

	public float linesOffset = 0.1f;

	private float _currentLineOffset;

	private void Start()
	{
		base.gameObject.SetActive(false);

		// Deactivating the object in Start does not drop this subscription, which is how
		// OnStatisticRecieved can show the window later.
		if (MatchLogger.info != null)
		{
			this.SubscribeToLogger(MatchLogger.info);
		}
		else
		{
			MailMessenger.Subscribe<LoggerChangedMailMessage>(this);
		}
	}

	public void MailReceived(LoggerChangedMailMessage message)
	{
		this.SubscribeToLogger(message.MatchInfo);
	}

	private void SubscribeToLogger(IMatchInfo logger)
	{
		if (logger != null)
		{
			logger.battleResultRecievedEvent += OnStatisticRecieved;
		}
	}

	private void OnDestroy()
	{
		MailMessenger.Unsubscribe<LoggerChangedMailMessage>(this);

		// Unsubscribes from whichever logger MatchLogger.info holds at destroy time.
		if (MatchLogger.info != null)
		{
			MatchLogger.info.battleResultRecievedEvent -= OnStatisticRecieved;
		}
	}

	private void OnStatisticRecieved(BattleResultInfo result)
	{
		this.gameObject.SetActive(true);

		foreach (RewardInfo rewardInfo in result.rewards)
		{
			this.AddInfoLine(rewardInfo.serverRewardInfo.rewardType.ToString(), 
							 rewardInfo.actionsAmount,
							 rewardInfo.serverRewardInfo.softAmount,
							 rewardInfo.serverRewardInfo.expAmount);
		}
	}

	private void AddInfoLine(string name, float value, float money, float XP)
	{
		GameObject line = Instantiate(infoLinePrefab);
		// Setting parent keeps the world position, so localPosition is assigned afterwards to
		// place the row inside the container.
		line.transform.parent = rewardLineContainer.transform;

		Vector3 nextPos = new Vector3(0.0f, _currentLineOffset, 0.0f);
		line.transform.localPosition = nextPos;

		BattleRewardUILine lineComponent = line.GetComponent<BattleRewardUILine>();
		lineComponent.SetInfoToLine(name, value, money, XP);

		// Rows stack by linesOffset: with 0.1 the first three sit at y 0, 0.1 and 0.2, and the
		// offset is not reset between results.
		_currentLineOffset += this.linesOffset;
	}
}
