using BattleMechs.Client.Api;
using BattleMechs.Client.Api.V1.Clans;

using Game.Core;
using Game.Localization;

using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// Fills a clan player popup with the actions available for that player.
	/// </summary>
	public class PlayerStrategy : ClanContextBasePopupStrategy
	{
		private ClanPlayerProfileWrapper _clanPlayer;

		public PlayerStrategy(GridButtonsForPopup buttons, ClanPlayerProfileWrapper clanPlayer, ClanPlayerBasePopup parentPopup, string source)
			: base(source, parentPopup)
		{
			_buttons = buttons;
			_clanPlayer = clanPlayer;
		}

		public override void BuildLayout()
		{
			var actionsCount = GetActions(_clanPlayer);
			// Only exactly four actions switch the button grid to lower-left alignment; any other
			// count keeps the grid's current alignment.
			if (actionsCount == 4)
			{
				_buttons.SetAlignment(TextAnchor.LowerLeft);
			}
		}
	}
}
