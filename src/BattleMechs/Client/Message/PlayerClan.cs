using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// The clan a player belongs to, as shown next to the player.
    /// </summary>
    [ProtoContract]
    public class PlayerClan
    {
        [ProtoMember(1)]
        public BattleMechs.Client.Api.V1.Clans.Clan Details;
        [ProtoMember(2)]
        public string RoleId;
    }
}
