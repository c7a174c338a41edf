/*
 * One row in the list of divisions. Setup grows the row's minimum height, greys out rows above the
 * player's current index, frames the current row, and fills in the icon, name colour and entry
 * score. Clicking opens league details only while regular chests are enabled.
 */
using System;
using BattleMechs.Client.Api.V1.Leagues;
using Game.Core;
using Game.Localization;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace GameUI
{
	public class LeagueListElement : MonoBehaviour
	{
		[SerializeField]
		private GameObject _questionIcon;

		[SerializeField]
		private GameObject _currentFrame;

		[SerializeField]
		private LeagueIcon _art;

		[SerializeField]
		private Text _name;

		[SerializeField]
		private Text _points;

		[SerializeField]
		private LeagueIconCollection _colors;

		[SerializeField]
		private Color _closedColor;

		private DivisionInfo _divisionInfo;
		private Image _bg;
		private LayoutElement _layout;

		private void Awake()
		{
			_bg = GetComponent<Image>();
			_layout = GetComponent<LayoutElement>();
		}

		public void Setup(DivisionInfo division, int index, float height, int currentLeagueIndex)
		{
			_divisionInfo = division;
			// The height is added to minHeight rather than assigned, so each Setup call on the
			// same row makes it taller.
			_layout.minHeight += height;
			//open and close modification
			if (index > currentLeagueIndex)
			{
				_bg.sprite = null;
				_bg.color = _closedColor;
			}
			_currentFrame.SetActive(index == currentLeagueIndex);
			_art.SetDivisionNumber(index);
			_name.text = LeagueLocUtils.GetLeagueLocalizationString(division);
			// index must be inside the collection's icons array here. The icon component falls
			// back for a bad index, but this lookup does not.
			_name.color = _colors.icons[index].color;
			_points.text = division.ScoresStart + "+";
			_questionIcon.TrySetActive(MenuContext.ChestService.RegularChestsEnabled);

		}

		public void OnClick()
		{
			if (MenuContext.ChestService.RegularChestsEnabled)
			{
				LeagueInfoPopup.CreateLeagueDetails(_divisionInfo);
			}
		}
	}
}
