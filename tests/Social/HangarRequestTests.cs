using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Api.V1.Support;
using BattleMechs.Client.Message;
using Game.Core;
using GameServer;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// The hangar-server jobs of this part: the hangar client joins the stand-in server, then each
	/// request goes through its resource and comes back with the reply the test writes.
	/// </summary>
	[Collection("Engine")]
	public class HangarRequestTests
	{
		public HangarRequestTests()
		{
			ProfileServer.StartRequests();
			ApplicationContext.HangarClient = new HangarClient();
			ApplicationContext.HangarClient.Begin();
			bool joined = false, failed = false;
			ApplicationContext.HangarClient.ReconnectTo(StandInServer.Host, ProfileServer.Port, () => joined = true, r => failed = true);
			ProfileServer.RunUntil(() => joined || failed);
			Assert.True(joined);
		}

		[Fact]
		public void ClanPropertiesAreValidatedAndATakenNameIsReported()
		{
			ProfileServer.HangarReply("v1/clan/validate_properties", new ValidateClanPropertiesResponse
			{
				NameValidationResult = ClanValidationResult.NonUnique,
				AbbreviationValidationResult = ClanValidationResult.Valid,
				SloganValidationResult = ClanValidationResult.Valid
			});
			ValidateClanPropertiesResponse validated = null;
			int failures = 0;

			RestApiClient.ClanResource.ValidateClanProperties("IW", "Iron Wolves", "Together", v => validated = v, (s, c, m) => failures++);
			ProfileServer.RunUntil(() => validated != null || failures > 0);

			Assert.Equal(0, failures);
			Assert.Equal(ClanValidationResult.NonUnique, validated.NameValidationResult);
			Assert.Equal(ClanValidationResult.Valid, validated.AbbreviationValidationResult);
		}
	}
}
