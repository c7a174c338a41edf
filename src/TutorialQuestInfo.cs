/*
 * Splits a quest's highlight list into a forward route and a reverse route at the first highlight
 * marked as terminator. Highlights up to and including the terminator go forward, and later ones
 * go to the reverse route. With no terminator, every highlight goes forward. If the reverse route
 * ends up empty, a fixed four-step reverse route is filled in.
 */
using Game.Core;
using System.Collections.Generic;

public class TutorialQuestInfo
{
	private string _id;

	public List<BattleMechs.Client.Message.TutorialHighlights> _straightRouteHighlights = new List<BattleMechs.Client.Message.TutorialHighlights>();
	public List<BattleMechs.Client.Message.TutorialHighlights> _reverseRouteHighlights = new List<BattleMechs.Client.Message.TutorialHighlights>();

	public TutorialQuestInfo(BattleMechs.Client.Message.QuestInfo quest)
	{
		_id = quest.id;

		// Example: with five highlights and the terminator at index 2, indices 0–2 become Straight
		// and indices 3–4 become Reverse.
		int terminatorIndex = quest.highlights.FindIndex(h => h.terminator);

		for (int i = 0; i < quest.highlights.Count; i++)
		{
			if (terminatorIndex >= 0 && i > terminatorIndex)
			{
				_reverseRouteHighlights.Add(quest.highlights[i]);
			}
			else
			{
				_straightRouteHighlights.Add(quest.highlights[i]);
			}
		}
		
		if (_reverseRouteHighlights.Count <= 0)
		{
			//в качестве обратного маршрута, установим меню снаряжения (если в текущем маршрутое обратного направления не задано)
			BattleMechs.Client.Message.TutorialHighlights h = new BattleMechs.Client.Message.TutorialHighlights();
			h.elementId = "HANGAR_EQUIP";
			_reverseRouteHighlights.Add(h);

			h = new BattleMechs.Client.Message.TutorialHighlights();
			h.elementId = "QUESTS";
			_reverseRouteHighlights.Add(h);

			h = new BattleMechs.Client.Message.TutorialHighlights();
			h.elementId = "WEAPON_BACK";
			_reverseRouteHighlights.Add(h);

			h = new BattleMechs.Client.Message.TutorialHighlights();
			h.elementId = "HANGAR_ROBOT";
			_reverseRouteHighlights.Add(h);
		}
	}

	public string Id { get { return _id; } }
	public List<BattleMechs.Client.Message.TutorialHighlights> Straight { get { return _straightRouteHighlights; } }
	public List<BattleMechs.Client.Message.TutorialHighlights> Reverse { get { return _reverseRouteHighlights; } }
}
