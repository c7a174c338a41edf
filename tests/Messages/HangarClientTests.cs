using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using Game.Core;
using GameServer;
using GameUI;
using UnityEngine;
using Xunit;

namespace Tests.Messages
{
	/// <summary>
	/// A clan request through ClanResource and the hangar client, answered over the Photon peer
	/// by the server stand-in: the command goes out as protobuf, the reply comes back typed.
	/// </summary>
	[Collection("Engine")]
	public class HangarClientTests
	{
		[Fact]
		public void CreateClanIsAnsweredThroughTheHangarClient()
		{
			RestServer.Start();
			// The coroutine runner the peer's operations time out with, from its prefab as the
			// app's resources hold it.
			var provider = new GameObject("CoroutineApiProvider");
			provider.AddComponent<CoroutineApiProvider>();
			Resources.Register("Core/CoroutineApiProvider", provider);
			var runner = new CoroutineRunner();
			runner.Begin();
			ApplicationContext.CoroutineRunner = runner;
			RestServer.ReplyHangar("v1/clan/create", new CreateClanResponse
			{
				Clan = new ClanWithParticipants { Id = 77, Name = "Iron Wolves", Abbreviation = "IW" }
			});
			// A code a newer server sends that this client's ResponseError does not name.
			RestServer.ReplyHangar("v1/clan/leave", new ErrorMessage { code = "CLAN_LEAVE_COOLDOWN", message = "later" }, 409);
			var hangar = new HangarClient();
			ApplicationContext.HangarClient = hangar;
			hangar.Begin();
			try
			{
				bool connected = false;
				hangar.ReconnectTo(StandInServer.Host, RestServer.Port, () => connected = true, null);
				Assert.True(RestServer.RunUntil(() => connected), "the hangar client did not connect");

				CreateClanResponse created = null;
				ResponseError? failed = null;
				RestApiClient.ClanResource.CreateClan(new CreateClanCommand { ClanName = "Iron Wolves", ClanAbbreviation = "IW" },
					response => created = response, (status, code, message) => failed = code);

				Assert.True(RestServer.RunUntil(() => created != null || failed != null), "no hangar reply");
				Assert.Null(failed);
				Assert.Equal(77, created.Clan.Id);
				Assert.Equal("IW", created.Clan.Abbreviation);

				// An error whose code the client does not know still reaches the fail callback.
				bool left = false;
				ErrorMessage error = null;
				RestApiClient.ClanResource.LeaveClan(() => left = true, (status, code, message) => { failed = code; error = message; });
				Assert.True(RestServer.RunUntil(() => left || failed != null), "no hangar reply");
				Assert.Equal(ResponseError.UNKNOWN, failed);
				Assert.Equal("CLAN_LEAVE_COOLDOWN", error.code);
			}
			finally
			{
				hangar.End();
			}
		}
	}
}
