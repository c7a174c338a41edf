/*
 * Shows a league icon on the sibling Image. A division is resolved to an index into the serialized
 * icon collection, and the sprite and colour are swapped to match. Null input or no match gives
 * index -1, which shows the collection's fallback icon. The index is kept so OnEnable can re-apply
 * it. SwitchImage does nothing until Awake has cached the Image.
 */
using System;
using BattleMechs.Client.Api.V1.Leagues;
using UnityEngine;

namespace GameUI
{
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class LeagueIcon : MonoBehaviour
	{
		[SerializeField]
		private LeagueIconCollection _collection;
		private UnityEngine.UI.Image _img;
		private int _divisionNumber;

		private void Awake()
		{
			_img = GetComponent<UnityEngine.UI.Image>();
		}

		private void OnEnable()
		{
			SwitchImage();
		}

		public void SetDivision(DivisionLite divisionLite)
		{
			if(divisionLite == null)
			{
				Debug.Log("[LeagueIcon] divisionLite info is empty");
				SetDivisionNumber(-1);
				return;
			}

			SetDivision(divisionLite.League, divisionLite.Number);
		}
		public void SetDivision(DivisionInfo division)
		{
			if (division == null)
			{
				Debug.Log("[LeagueIcon] division info is empty");
				SetDivisionNumber(-1);
				return;
			}

			SetDivision(division.League, division.Number);
		}

		public void SetDivision(string league, int divisionNumber)
		{
			// An icon matches when its name appears anywhere in "league_number", ignoring case,
			// and the first match in collection order wins. For example, league "Gold" with number
			// 2 builds "Gold_2", which an icon named "gold" would match.
			string i = string.Format("{0}_{1}", league, divisionNumber);

			for (int j = 0; j < _collection.icons.Length; j++)
			{
				if (i.IndexOf(_collection.icons[j].name, StringComparison.InvariantCultureIgnoreCase) >= 0)
				{
					SetDivisionNumber(j);
					return;
				}
			}

			SetDivisionNumber(-1);
		}

		public void SetDivision(string leagueWithDivision)
		{
			// This uses the same first-match substring search, but on a string the caller has
			// already built.
			for (int j = 0; j < _collection.icons.Length; j++)
			{
				string name = _collection.icons[j].name;
				if (leagueWithDivision.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) >= 0)
				{
					SetDivisionNumber(j);
					return;
				}
			}

			SetDivisionNumber(-1);
		}

		public void SetDivisionNumber(int index)
		{
			_divisionNumber = index;
			SwitchImage();
		}

		private void SwitchImage()
		{
			if (_img == null)
				return;

			if(_divisionNumber < 0 || _divisionNumber >= _collection.icons.Length)
			{
				_img.sprite = _collection.fallbackIcon.sprite;
				_img.color = _collection.fallbackIcon.color;
			}
			else
			{
				_img.sprite = _collection.icons[_divisionNumber].sprite;
				_img.color = _collection.icons[_divisionNumber].color;
			}
		}
	}
}
