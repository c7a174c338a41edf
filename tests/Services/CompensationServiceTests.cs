using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using MVCS.Services.Happenings;
using RestClient;
using Tests.Messages;
using Xunit;
using Zenject;

namespace Tests.Services
{
	/// <summary>
	/// The festival compensation service as the menu binds it (MenuInstaller: the gacha resource
	/// and the service, both single), its promise chain answered by the profile server stand-in.
	/// </summary>
	[Collection("Engine")]
	public class CompensationServiceTests
	{
		private readonly ICompensationService _service;

		public CompensationServiceTests()
		{
			RestServer.Start();
			var container = new DiContainer();
			container.BindInterfacesAndSelfTo<GachaResource>().AsSingle();
			container.BindInterfacesAndSelfTo<CompensationService>().AsSingle().NonLazy();
			_service = container.Resolve<ICompensationService>();
		}

		[Fact]
		public void CompensationChainResolvesWithTheRewardsOfTheHistoryEntry()
		{
			RestServer.Reply("gacha/history/hist-7", new AllRewardMessage
			{
				items = new Collection<RewardItemMessage>
				{
					new RewardItemMessage { deltaHard = 40 },
					new RewardItemMessage { deltaSoft = 2500 }
				}
			});

			long hard = -1;
			bool finished = false;
			_service.FetchFestivalCompensation("fest-1", "hist-7")
				.Then(rewards => rewards.items[0].deltaHard + rewards.items[1].deltaSoft)
				.Then(total => { hard = total; })
				.Finally(() => finished = true);

			Assert.True(RestServer.RunUntil(() => finished));
			Assert.Equal(2540, hard);
		}

		[Fact]
		public void MissingHistorySkipsTheChainToItsCatch()
		{
			bool thenRan = false;
			Exception caught = null;
			_service.FetchFestivalCompensation("fest-1", "hist-missing")
				.Then(rewards => { thenRan = true; })
				.Catch(e => caught = e);

			Assert.True(RestServer.RunUntil(() => caught != null));
			Assert.False(thenRan);
			Assert.Equal(ResponseError.PAGE_NOT_FOUND, Assert.IsType<ResourceException>(caught).Code);
		}
	}
}
