using System;
using System.IO;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using Game.Core;
using MVCS.Controller;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Menu
{
	// The team and progress jobs of the menu, run as the program joins them (see MenuJobTests):
	// the host boots the app to the Menu scene, the job comes from its container, and the stand-in
	// server answers with the replies written here before the one start of this process.
	[Collection("Engine")]
	public class TeamJobTests
	{
		private const string MechShard = "shard_mech";

		private static DiContainer BootMenu()
		{
			DiContainer container = AppJobs.BootMenu(() =>
			{
				GarageReplies();
				CollectReplies();
				UpdateEquipmentReplies();
			});
			// The prefab lists of mechs and equipment, as the build preloads them (none listed here).
			if (Game.Resource.ResourceProvider<Game.MechConfigurator>.instance == null)
			{
				UnityEngine.ScriptableObject.CreateInstance<MechConfigProviderAsset>();
				UnityEngine.ScriptableObject.CreateInstance<Game.Equipment.EquipmentConfigProviderAsset>();
			}
			return container;
		}

		// The player's garage as shipped, with a mech type bought with 50 shards, and 50 of them held.
		private static void GarageReplies()
		{
			GarageMessage garage;
			using (var stream = File.OpenRead(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml")))
				garage = (GarageMessage)new XmlSerializer(typeof(GarageMessage)).Deserialize(stream);
			garage.customParamsMessage.ShardsFeatureEnabled = true;
			garage.types.mechTypes.Add(new MechFullTypeMessage
			{
				id = "scout", level = 1, rank = 1, inShop = true,
				shardPrice = new Collection<IdWithLong> { new IdWithLong { id = MechShard, value = 50 } },
			});
			garage.fullPlayer.Shards.Add(new IdWithLong { id = MechShard, value = 50 });
			Reply("garagewithtypes2", garage);
		}

		private static void CollectReplies()
		{
			Reply("mech/buy", new MechBuyMessage { mechMessage = new MechMessage { id = "scout-1", itemId = "scout", level = 1, rank = 1 } });
		}

		private static void UpdateEquipmentReplies()
		{
			Reply("mech/all", new MechMessageList { mechs = new Collection<MechMessage> { new MechMessage { id = "walker-1", itemId = "walker", level = 1, rank = 1 } } });
			Reply("equipment/all", new Collection<Equipment> { new Equipment { id = "gun-1", itemId = "gun", level = 1, rank = 1, mechId = "walker-1" } });
		}

		[AppJob]
		public void CollectingAMechShardBuysTheMechAndWithdrawsItsShards()
		{
			DiContainer container = BootMenu();
			var shard = PlayerContext.ShardsService.GetShardInfo(MechShard);
			bool completed = false;
			Assert.Equal(50, MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(MechShard)));

			container.Resolve<CollectShardedEntitySignal>().Dispatch(shard, "test", () => completed = true);

			Assert.True(RunUntil(() => Player.ServerPlayerData.mechs.Exists(x => x.id == "scout-1")), Log);
			Assert.True(RunUntil(() => MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(MechShard)) == 0), Log);
		}

		[AppJob]
		public void UpdatingTheEquipmentLoadsTheGarageThenTheEquipment()
		{
			DiContainer container = BootMenu();

			container.Resolve<UpdateEquipmentSignal>().Dispatch();

			Assert.True(RunUntil(() => Player.ServerPlayerData.equipment != null && Player.ServerPlayerData.equipment.Count == 1), Log);
			Assert.Equal("gun-1", Player.ServerPlayerData.equipment[0].id);
			Assert.Contains(Player.ServerPlayerData.mechs, x => x.id == "walker-1");
		}
	}

	[Collection("Engine")]
	public class TeamJobProcessTests
	{
		[Fact]
		public void TheTeamJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(TeamJobTests));
		}
	}
}
