/*
 * Champion panel that shows the division's start score and, as the legendary count, the score
 * above that start.
 */
using System;
using BattleMechs.Client.Api.V1.Leagues;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class LeagueChampionElement : MonoBehaviour
{
	[SerializeField]
	private Text RatingCount;

	[SerializeField]
	private Text LegendaryCount;

	public void Setup(ScoreboardEntry scoreboard)
	{
		RatingCount.text = scoreboard.Division.ScoresStart.ToString();

		var legendaryScores = scoreboard.Scores - scoreboard.Division.ScoresStart;
		// Scores at or below the start show 0; for example, 950 with a start of 1000 shows 0.
		LegendaryCount.text = legendaryScores > 0 ? legendaryScores.ToString() : "0";
	}
}
