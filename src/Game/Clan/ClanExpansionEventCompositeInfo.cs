/*
 * Pairs expansion settings with festival info and exposes the first two expansion price packs.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Festival;
using Game.Cache;
using Solvovel.App.Utils.Extensions;

namespace Game.Clan
{
	public class ClanExpansionEventCompositeInfo
	{
		public ClanExpansionSettings Settings { get; set; }
		public FestivalInfo Info { get; set; }

		public ClanExpansionPrice FirstPack
		{
			get
			{
				// Indexes into the festival's price list through GetElementOrDefault; index 1
				// below gives the second pack.
				return Info.ExpansionPrices.GetElementOrDefault(0);
			}
		}
		
		public ClanExpansionPrice SecondPack
		{
			get
			{
				return Info.ExpansionPrices.GetElementOrDefault(1);
			}
		}
	}
}
