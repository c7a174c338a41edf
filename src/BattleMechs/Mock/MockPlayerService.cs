/*
 * Stands in for the player service by reading and patching the locally held Player data instead of
 * talking to a server. CustomParams makes sure a LUCKY_SPIN garage badge exists and switches on
 * both chest kinds. FullPlayerData attaches a fixed silver battle-chest progress. Level is pinned
 * at 10. Initialize forwards Player's loaded and level-up events to the injected signals, and
 * Dispose detaches them, so the two calls must come in pairs.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using BattleMechs.Client.Message.Gacha;
using static BattleMechs.Client.RestApiClient;
using BattleMechs.Mock;

using Game.Core;

using MVCS.Services.Player;
using Scripts.Utils;

using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace BattleMechs.Mock
{
	public class MockPlayerService : IPlayerService
	{
		/// <summary>
		/// Filled by Zenject field injection, so both signals must be set before Initialize
		/// subscribes their Dispatch methods.
		/// </summary>
		[Inject]
		PlayerService.Inited _onInitedSignal;
		[Inject]
		PlayerService.LevelUp _onLevelUpSignal;

		public bool IsLoaded
		{
			get { return Player.isLoaded; }
		}

		public CustomParamsMessage CustomParams
		{
			get
			{
				// init garage badges settings
				var customParamsMessage = Player.serverCustomParamsData;
				// Creates the badge settings with an empty collection when absent, so the Find and
				// Add below always have a list to work on.
				if (customParamsMessage.GarageBadgesSettings == null)
				{
					customParamsMessage.GarageBadgesSettings = new GarageBadgesSettings{GarageBadgeMessages = new Collection<GarageBadgeMessage>()};
				}

				var messages = customParamsMessage.GarageBadgesSettings.GarageBadgeMessages;

				var badge = messages.Find(x => x.GachaPresetType == "LUCKY_SPIN");

				// Both flags are forced on at every read, whatever the stored data says.
				customParamsMessage.RegularChestsEnabled = true;
				customParamsMessage.BattleChestsEnabled = true;
				
				// The badge is added only when no badge with preset type LUCKY_SPIN is present.
				// Its window runs from 15,000 ms (15 s) before now to 1000*60*15 = 900,000 ms (15
				// min) after now.
				if (badge == null)
				{
					messages.Add(new GarageBadgeMessage
					{
						DateRangeWithId = new DateRangeWithId
						{
							id = "LUCKY_SPIN",
							fromTime = MockTimeProvider.Now - 15000,
							toTime = MockTimeProvider.Now + 1000*60*15
						},
						EntryPoint = "LUCKY_SPIN",
						GachaPresetType = "LUCKY_SPIN",
						ExternalLinks = new ExternalLinks
						{
							link = "https://www.facebook.com/",
							styleKey = "fb"
						},
						BadgeValue = true,
						BannerId = "HALLOWEEN"
						
					});
				}

				return customParamsMessage;
			}
		}

		public int Level
		{
			get { return 10; }
		}

		public FullPlayer FullPlayerData
		{
			get
			{
				var fullPlayerData = Player.serverPlayerData;
				// Replaces any chest info on every read with silver-chest progress of 10 out of 50
				// honor.
				fullPlayerData.BattleChestInfoLite = new BattleChestInfoLite{
					ChestType = "SILVER",
					CurrentHonor = 10,
					NextChestHonor = 50
				};
				return fullPlayerData;
			}
		}

		public System.Collections.Generic.List<BattleMechs.Client.Message.Festival.FestivalInfoMessage> FestivalInfos
		{
			get;
			set;
		}

		public void Initialize()
		{
			Player.playerLoadedEvent += _onInitedSignal.Dispatch;
			Player.playerLevelUpEvent += _onLevelUpSignal.Dispatch;
		}

		public void Dispose()
		{
			// Removal works because a method-group delegate on the same signal instance compares
			// equal to the one added in Initialize.
			Player.playerLoadedEvent -= _onInitedSignal.Dispatch;
			Player.playerLevelUpEvent -= _onLevelUpSignal.Dispatch;
		}
	}
}
