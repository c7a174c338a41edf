/*
 * Friend-list scoreboard row. Setup stores the entry for the base click handler, dims even
 * positions, and fills in position, level, name, score and division icon.
 */
using BattleMechs.Client.Api.V1.Leagues;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class LeagueFriendListElement : LeagueBaseListElement
	{
		[SerializeField]
		private Image _bg;

		[SerializeField]
		private Text _position;

		[SerializeField]
		private Text _level;

		[SerializeField]
		private Text _name;

		[SerializeField]
		private Text _points;

		[SerializeField]
		private LeagueIcon _icon;

		public override void Setup(int position, ScoreboardEntry score)
		{
			_score = score;
			// Even positions get background alpha 0.3 to stripe the list, while odd rows keep the
			// prefab's alpha.
			if (position % 2 == 0)
			{
				var alpha = _bg.color;
				alpha.a = 0.3f;
				_bg.color = alpha;
			}
			_position.text = position.ToString();
			_level.text = _score.Player.Level.ToString();
			_name.text = _score.Player.Name;
			_points.text = _score.Scores.ToString();
			_icon.SetDivision(_score.Division);

		}
	}
}
