/*
 * Tracks which quests carry tutorials and answers which UI element ids need a pointer arrow. Each
 * quest-list update rebuilds a cache of TutorialQuestInfo routes from the quests that have a
 * tutorial, and may raise OnTutorialChanged. Player, item and mech events and two mail types only
 * ask the quests manager to fetch again. A quest's route is its Straight highlights until the
 * quest is completed, then its Reverse highlights. Begin sets up the subscriptions; End removes
 * them and clears the cache.
 */
using Game.Core;
using System;
using UnityEngine;
using System.Collections.Generic;
using Game.Mail;
using GameUI;
using Scripts.Utils;

public class TutorialQuests : Service,
	IMailSubscriber<ItemUpdatedMessage>,
	IMailSubscriber<FacebookLinkChangedMailMessage>
{
	private TutorialPointerElement _battlePointer;
	private TutorialPointerElement _commonPointer;

	private List<TutorialQuestInfo> _cached = new List<TutorialQuestInfo>();

	public event Action OnTutorialChanged;

	public TutorialQuests()
	{

	}

	public override void Begin()
	{
		Game.Mail.MailMessenger.Subscribe<ItemUpdatedMessage>(this);
		Game.Mail.MailMessenger.Subscribe<FacebookLinkChangedMailMessage>(this);
		
		SubscribeToQuests();
		SubscribeToTriggers();
	}

	public override void End()
	{
		Game.Mail.MailMessenger.Unsubscribe<ItemUpdatedMessage>(this);
		Game.Mail.MailMessenger.Unsubscribe<FacebookLinkChangedMailMessage>(this);

		UnSubscribeFromQuests();
		UnSubscribeFromTriggers();

		Reset();
	}

	public void Apply(BattleMechs.Client.Message.GarageMessage message)
	{
		TutorialQuestsConfig.Apply(message);
	}

	private void SubscribeToQuests()
	{
		Game.Core.MenuContext.QuestsManager.OnQuestCompletedByAction += OnQuestCompletedByAction;
		Game.Core.MenuContext.QuestsManager.OnListUpdated += OnQuestsListUpdated;
	}

	private void UnSubscribeFromQuests()
	{
		// Unlike SubscribeToQuests, this tolerates a missing quests manager.
		if (Game.Core.MenuContext.QuestsManager != null)
		{
			Game.Core.MenuContext.QuestsManager.OnQuestCompletedByAction -= OnQuestCompletedByAction;
			Game.Core.MenuContext.QuestsManager.OnListUpdated -= OnQuestsListUpdated;
		}
	}

	private void SubscribeToTriggers()
	{
		//triggers subsctiption

		Player.playerLevelUpEvent += OnPlayerLevelUp;					//игрок уровень++
		Player.playerNameChangedEvent += OnPlayerNameChanged;			//игрок изменил свое имя
		Game.Core.MenuContext.Equipments.onItemAdded += OnItemAdded;	//у игрока появилось оружие
		Game.Core.MenuContext.Mechs.onMechBought += OnMechBought;       //игрок купил новый меч
	}

	private void UnSubscribeFromTriggers()
	{
		Player.playerLevelUpEvent -= OnPlayerLevelUp;
		Player.playerNameChangedEvent -= OnPlayerNameChanged;
	    if (Game.Core.MenuContext.Equipments != null)
		{
			Game.Core.MenuContext.Equipments.onItemAdded -= OnItemAdded;
		}
		if (Game.Core.MenuContext.Mechs != null)
		{
			Game.Core.MenuContext.Mechs.onMechBought -= OnMechBought;
		}
	}

	public bool NeedArrowForId( string id )
	{
		if (!TutorialQuestsConfig.isTutorialEnabled)
		{
			return false;
		}

		// TO_BATTLE gets an arrow for players at level 1 or below, even with no cached quests. Any
		// id that appears in a cached quest's current route also gets one.
		bool batlePointer = id == "TO_BATTLE" && Player.level <= 1;

		if (_cached.Count > 0)
		{
			foreach (var quest in _cached)
			{
				// Every cached id resolves through Find, so the route is not null. Completion of
				// the quest selects Straight or Reverse.
				var route = GetRouteById(quest.Id);
				foreach (var h in route)
				{
					batlePointer |= id == h.elementId;
				}
			}
		}

		return batlePointer;
	}


	public void ReplaceOrAdd(BattleMechs.Client.Message.QuestInfo quest)
	{
		// Removing first keeps at most one cache entry per quest id.
		Remove(quest.id);
		Add(quest);
	}

	public List<BattleMechs.Client.Message.TutorialHighlights> GetRouteById( string questId )
	{
		TutorialQuestInfo cached = Find(questId);
		if (cached != null)
		{
			if (Game.Core.MenuContext.QuestsManager.isCompleted(questId))
			{
				return cached.Reverse;
			}
			else
			{
				return cached.Straight;
			}
		}
		return null;
	}

	public void MailReceived(ItemUpdatedMessage message)
	{
		Game.Core.MenuContext.QuestsManager.immediatelyFetch();
	}

	public void HighlightedTagrgetClicked(TutorialTarget tutorialTarget)
	{
		
	}

	private void OnQuestCompletedByAction(string id)
	{
		if (TutorialQuestsConfig.isTutorialEnabled && OnTutorialChanged != null)
		{
			OnTutorialChanged();
		}
	}

	private void OnQuestsListUpdated(List<BattleMechs.Client.Message.QuestInfo> quests)
	{
		// With no quests now and none cached before, the trigger events are dropped and no change
		// is raised.
		if (quests.Count == 0 && _cached.Count == 0)
		{
			UnSubscribeFromTriggers();
		}
		else
		{
			// hadCached lets an update that leaves no tutorial quests still tell listeners that
			// their arrows should go away.
			bool hadCached = _cached.Count > 0;
			_cached.Clear();
			int questCount = 0;
			foreach (var quest in quests)
			{
				if (Game.Core.MenuContext.QuestsManager.hasTutorial(quest))
				{
					ReplaceOrAdd(quest);
					questCount++;
				}
			}

			if (questCount > 0)
			{
				if (OnTutorialChanged != null)
				{
					OnTutorialChanged();
				}
			}
			else
			{
				// Triggers are unsubscribed here, and only Begin subscribes them again.
				UnSubscribeFromTriggers();
				if (hadCached && OnTutorialChanged != null)
				{
					OnTutorialChanged();
				}
			}
		}
	}

	private void OnPlayerLevelUp()
	{
		Game.Core.MenuContext.QuestsManager.immediatelyFetch();
	}

	private void OnPlayerNameChanged()
	{
		Game.Core.MenuContext.QuestsManager.immediatelyFetch();
	}

	private void OnItemAdded(EquipmentFullInfo info)
	{
		Game.Core.MenuContext.QuestsManager.immediatelyFetch();
	}

	private void OnMechBought(MechFullInfo mech)
	{
		Game.Core.MenuContext.QuestsManager.immediatelyFetch();
	}

	public void MailReceived(FacebookLinkChangedMailMessage message)
	{
		Game.Core.MenuContext.QuestsManager.immediatelyFetch();
	}

	public void Reset()
	{
		// Listeners are notified only when the cache actually had entries.
		bool changeState = _cached.Count > 0;
		_cached.Clear();
		if (changeState && OnTutorialChanged != null)
		{
			OnTutorialChanged();
		}
	}

	private void Add(BattleMechs.Client.Message.QuestInfo quest)
	{
		_cached.Add(new TutorialQuestInfo(quest));
	}

	// Return null if not found
	private TutorialQuestInfo Find(string questId)
	{
		int foundIndex = _cached.FindIndex(q => q.Id == questId);
		if (foundIndex >= 0)
		{
			return _cached[foundIndex];
		}
		return null;
	}

	// Return false if can not found quest with corresponding ID
	private bool Remove(string questId)
	{
		int foundIndex = _cached.FindIndex(q => q.Id == questId);
		if (foundIndex >= 0)
		{
			_cached.RemoveAt(foundIndex);
		}
		return foundIndex >= 0;
	}

}
