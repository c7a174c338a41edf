/*
 * Colours and titles the post-combat header from the last match stored in the application context.
 * Free-for-all matches pick a colour set from the player's place and frags, and a title from a key
 * formatted with the place. Every other match type looks up its colour set and title key by battle
 * result. Nothing changes when there is no match info or battle result, or when no entry matches
 * the result.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Battle.Event;
using Game.Core;
using Game.Localization;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
	/// <summary>
	/// Inspector row that maps one battle result to its header colours and the localization key of
	/// its title.
	/// </summary>
	[Serializable]
	public class CommonHeaderColor
	{
		public BattleResult Result;
		public HeaderColorSet ColorSet;
		public string TitleKey;
	}
	
	[Serializable]
	public class HeaderColorSet
	{
		public Color BgColor;
		public Color GlowColor;
	}

	public class PostCombatHeaderResultData : MonoBehaviour
	{
		[SerializeField] private List<CommonHeaderColor> _commonColors;
		[SerializeField] private List<HeaderColorSet> _ffaColors;
		
		[SerializeField] private Image _backgroundLeft;
		[SerializeField] private Image _backgroundRight;
		[SerializeField] private Image _glow;
		[SerializeField] private Text _title;

		private const string FreeForAllPlaceKeyPattern = "combat/FFARoundFinished{0}";

		public void SetData()
		{
			var matchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
			if( matchInfo == null || matchInfo.battleResult == null )
				return;
			
			var matchType = matchInfo.MatchType;
			switch( matchType )
			{
				case Game.Match.MatchType.FreeForAll:
					SetData( MatchUIUtils.MyPlaceInFFA(matchInfo), MatchUIUtils.MyFragsInFFA(matchInfo) );
					break;
				default:
					SetData( matchInfo.battleResult.Result );
					break;
			}
		}

		private void SetData( BattleResult result )
		{
			// The first entry with a matching result is used, and any later duplicates are
			// ignored.
			var resultElement = _commonColors.Find( x => x.Result == result );
			if( resultElement == null )
				return;
			
			_backgroundLeft.TrySetColor( resultElement.ColorSet.BgColor );
			_backgroundRight.TrySetColor( resultElement.ColorSet.BgColor );
			_glow.TrySetColor( resultElement.ColorSet.GlowColor );
			_title.TrySetText( Localization.GetText( resultElement.TitleKey ) );
		}
		
		private void SetData( int place, int frag )
		{
			// The place indexes the FFA list directly when it fits and the player scored at least
			// one frag; otherwise the last set is used. With 4 sets, place 2 with 3 frags gives
			// index 1, while place 6, or any place with 0 frags, gives index 3.
			var index = place <= _ffaColors.Count && frag > 0 ? place - 1 : _ffaColors.Count - 1;
			
			_backgroundLeft.TrySetColor( _ffaColors[ index ].BgColor );
			_backgroundRight.TrySetColor( _ffaColors[ index ].BgColor );
			_glow.TrySetColor( _ffaColors[ index ].GlowColor );
			// The title key always uses the real place, even when the colour set fell back to the
			// last entry; place 2 formats the pattern with 2.
			_title.TrySetText( Localization.GetText( string.Format( FreeForAllPlaceKeyPattern, place ) ) );
		}
	}
}
