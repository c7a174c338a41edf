/*
 * Division member row. Setup stores the entry for the base click handler, shows the highlight
 * background when the row is the local player, stripes even positions, and fills in position,
 * level, name and score.
 */
using BattleMechs.Client.Api.V1.Leagues;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class LeagueMemberListElement : LeagueBaseListElement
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
		private GameObject _myBg;

		public override void Setup(int position, ScoreboardEntry score)
		{
			_score = score;
			if (_score.Player.Id.Equals(Player.id))
			{
				 _myBg.SetActive(true);
			}
			else
			{
				_myBg.SetActive(false);
			}

			// Even positions get background alpha 0.3 for striping.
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
		}
	}
}
