/*
 * Protobuf request with a List of allowed game modes at tag 1 and an optional game type at tag 2.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class JoinMatchmakingRequest
    {
        [ProtoMember(1)]
        public List<GameMode> AllowedGameModes { get; set; }
        /// <summary>
        /// Nullable, so a null GameType is left out of the payload instead of being sent as the
        /// enum's zero value.
        /// </summary>
        [ProtoMember(2)]
        public GameType? GameType { get; set; }
    }
}
