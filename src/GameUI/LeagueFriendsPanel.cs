/*
 * Fills the friends league list from a division scoreboard, reusing existing child rows,
 * destroying surplus ones and instantiating missing ones. Afterwards it shows the empty-state
 * panel when the scoreboard is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Leagues;
using UnityEngine;
using UnityEngine.UI;


namespace GameUI
{
	public class LeagueFriendsPanel : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _friendsContent;
		[SerializeField]
		private GameObject _noFriendsPanel;
	   
		private const string FriendsListElementPrefabPath = "UI/ListElements/League/LeagueFriendListElement";

		public void Setup(DivisionScoreboard scores)
		{
			FillList(scores.Scoreboard, _friendsContent, FriendsListElementPrefabPath);
            // Checked after FillList; a null scoreboard has already had all of its rows destroyed
            // there.
            bool noScoreboardData = scores.Scoreboard == null || scores.Scoreboard.Count <= 0;
		    _noFriendsPanel.SetActive(noScoreboardData);
		}
	   
		private void FillList(List<ScoreboardEntry> scores, RectTransform rect, string prefabPath)
		{
			// A null list destroys every row and stops, so no stale entries stay visible.
			if (scores == null)
			{
				foreach (RectTransform rectTransform in rect)
					Destroy(rectTransform.gameObject);
				return;
			}
			// The 1-based position handed to each row advances only when a row was actually set
			// up. If the second of three rows lacks the component, the others get 1 and 2.
			int winMoreCount = 1;
		   
			//удаляем из контента лишние элементы
			for (int childIndex = rect.childCount - 1; childIndex >= scores.Count; childIndex--)
				Destroy(rect.GetChild(childIndex).gameObject);
		   
			// With 5 existing rows and 3 entries, rows 3 and 4 are destroyed and rows 0 to 2 are
			// reused. With 2 rows and 3 entries, rows 0 and 1 are reused and one new row is
			// instantiated and parented.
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
               
				if(listElement != null)
				{
					listElement.Setup(winMoreCount, scores[i]);
					++winMoreCount;
				}
			}
		}
	}
}
