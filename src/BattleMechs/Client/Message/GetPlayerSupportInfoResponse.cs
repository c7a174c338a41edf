namespace BattleMechs.Client.Message
{
    public class GetPlayerSupportInfoResponse
    {
        public object /*??*/ Info;
    }
}
