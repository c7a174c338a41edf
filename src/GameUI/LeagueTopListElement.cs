/*
 * Top-list row. Like the member row, it highlights the local player, stripes even positions, and
 * fills in position, level, name and score. It also shows the division icon and a legendary trophy
 * badge.
 */
using BattleMechs.Client.Api.V1.Leagues;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class LeagueTopListElement : LeagueBaseListElement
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
		private Text _legendaryPoints;

		[SerializeField]
		private Text _points;

		[SerializeField]
		private LeagueIcon _icon;

		[SerializeField]
		private GameObject _myBg;

		public override void Setup(int position, ScoreboardEntry score)
		{
			_score = score;
			// The highlight is set in both branches, so a reused row does not keep the previous
			// player's state.
			if (_score.Player.Id.Equals(Player.id))
			{
				_myBg.SetActive(true);
			}
			else
			{
				_myBg.SetActive(false);
			}

			if (position % 2 == 0)
			{
				var alpha = _bg.color;
				alpha.a = 0.3f;
				_bg.color = alpha;
			}
			_position.text = position.ToString();
			_level.text = _score.Player.Level.ToString();
			_name.text = _score.Player.Name;
			// The count is written even when it is zero; only the badge's parent object is
			// toggled.
			_legendaryPoints.text = _score.LegendaryTrophies.ToString();
			// The legendary badge is hidden when there are no trophies and shown
			// otherwise.
			if (_score.LegendaryTrophies <= 0)
			{
				_legendaryPoints.gameObject.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_legendaryPoints.gameObject.transform.parent.gameObject.SetActive(true);
			}
			_points.text = _score.Scores.ToString();
			// A null division shows the icon's fallback image.
			_icon.SetDivision(_score.Division);
		}
	}
}
