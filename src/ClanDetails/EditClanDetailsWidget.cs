/*
 * Shows or hides an edit button's widget depending on whether a clan role is in a configured
 * allow-list.
 */
using BattleMechs.Client.Api.V1.Clans;
using MVCS.View;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ClanDetails
{
	public class EditClanDetailsWidget : Widget
	{
		[SerializeField] private List<ClanRole> _allowedRoles;

		public Button EditButton;

		public void CheckRole(ClanRole role)
		{
			gameObject.SetActive(_allowedRoles.Contains(role));
		}
	}
}
