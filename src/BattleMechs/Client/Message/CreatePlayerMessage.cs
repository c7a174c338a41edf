/*
 * Creates a player with a name and the EULA acceptance flag.
 */
namespace BattleMechs.Client.Message
{
    public class CreatePlayerMessage
    {
        public bool EulaChecked;
        public string name;
    }
}
