/*
 * The constructor resets the engine loop, which runs before each test because xUnit builds a new
 * instance per test. The tests write a clan request and read it back through ProtoSerializer,
 * extract a clan event by its notification type, and check that bytes which cannot be parsed yield
 * nothing.
 */
using System.IO;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using Game.Core;
using Game.Mail;
using UnityEngine;
using Xunit;

namespace Tests.Messages
{
	/// <summary>
	/// Hangar messages travel as protobuf through ProtoSerializer: a request as HangarClient writes
	/// it, and a clan event as the notification code reads it back.
	/// </summary>
	[Collection("Engine")]
	public class HangarMessageTests
	{
		public HangarMessageTests()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void CreateClanRequestRoundTripsThroughProtoSerializer()
		{
			var serializer = new ProtoSerializer();
			var request = new CreateClanCommand
			{
				ClanName = "Iron Wolves",
				ClanAbbreviation = "IW",
				ClanSlogan = "Hold the line",
				CountryFlag = "de"
			};

			var stream = new MemoryStream();
			serializer.Serialize(stream, request);
			// The stream is rewound after writing, so reading starts at the first byte.
			stream.Position = 0;
			var read = (CreateClanCommand)serializer.Deserialize(stream, null, typeof(CreateClanCommand));

			Assert.Equal("Iron Wolves", read.ClanName);
			Assert.Equal("IW", read.ClanAbbreviation);
			Assert.Equal("Hold the line", read.ClanSlogan);
			Assert.Equal("de", read.CountryFlag);
		}

		[Fact]
		public void ClanEventIsReadBackByItsNotificationType()
		{
			var stream = new MemoryStream();
			new ProtoSerializer().Serialize(stream, new ClanParticipantRegistered { PlayerId = "p-42" });

			// ToArray returns the written bytes whatever the stream position.
			object read = new NotificationExtractor().ExtractNotification(NotificationType.CLAN_PARTICIPANT_REGISTERED, stream.ToArray());

			var registered = Assert.IsType<ClanParticipantRegistered>(read);
			Assert.Equal("p-42", registered.PlayerId);
		}

		[Fact]
		public void UnreadablePayloadGivesNoNotification()
		{
			object read = new NotificationExtractor().ExtractNotification(NotificationType.CLAN_PARTICIPANT_REGISTERED, new byte[] { 0xFF, 0xFF, 0xFF });

			// A payload that cannot be read yields null rather than an exception.
			Assert.Null(read);
		}
	}
}
