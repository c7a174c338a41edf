/*
 * Shows the top league list. Setup replaces a null scoreboard with an empty list and writes the
 * description formatted with the entry count. It then fills the rows under the content rect by
 * reusing, destroying or instantiating children, giving each row a 1-based position.
 */
using BattleMechs.Client.Api.V1.Leagues;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;


namespace GameUI
{
	public class LeagueTopPanel : MonoBehaviour
	{
		[SerializeField]
		private RectTransform	_topContent;
		[SerializeField]
		private Text _topLeagueDescription;
			
		private const string	TopListElementPrefabPath	= "UI/ListElements/League/LeagueTopListElement";
		private const string	LegendLeagueTag				= "league/inset_legend_league_text";
				
		public void Setup(DivisionScoreboard scores)
		{
		    // Because of this substitution, FillList never receives null from Setup. An empty list
		    // still destroys every row through the trim loop, which runs from childCount-1 down to
		    // 0.
		    var list = scores.Scoreboard ?? new System.Collections.Generic.List<ScoreboardEntry>();
			// The entry count is the only format argument, so 100 entries format the legend text
			// with 100.
			_topLeagueDescription.text = Localization.GetFormattedText(LegendLeagueTag, list.Count);
			FillList(list, _topContent, TopListElementPrefabPath);
		}

		private void FillList(System.Collections.Generic.List<ScoreboardEntry> scores, RectTransform rect, string prefabPath)
		{
			if (scores == null)
			{
				foreach (RectTransform rectTransform in rect)
					Destroy(rectTransform.gameObject);
				return;
			}
			int winMoreCount = 1;
		   
			//удаляем из контента лишние элементы
			for (int childIndex = rect.childCount - 1; childIndex >= scores.Count; childIndex--)
				Destroy(rect.GetChild(childIndex).gameObject);
		   
			for (int i = 0; i < scores.Count; i++)
			{
				LeagueBaseListElement listElement = null;
				//используем уже существующие элементы если они были созданы
				if (i < rect.childCount)
				{
					listElement = rect.GetChild(i).GetComponent<LeagueBaseListElement>();
				}
				else
				{
					GameObject newGO = UIUtils.InstantinateElement(prefabPath);
					if(newGO != null)
					{
						newGO.transform.SetParent(rect, false);
						listElement = newGO.GetComponent<LeagueBaseListElement>();
					}
				}
	               
				// Positions advance only for rows that were set up, so a row missing the component
				// leaves no gap in the numbering.
				if(listElement != null)
				{
					listElement.Setup(winMoreCount, scores[i]);
					++winMoreCount;
				}
			}
		}
	}
}
