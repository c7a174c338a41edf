namespace BattleMechs.Client.Message
{
    public class GetPlayersFromLastGamesResponse
    {
        public object /*??*/ Players;
    }
}
