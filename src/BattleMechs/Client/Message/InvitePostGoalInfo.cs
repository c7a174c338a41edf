namespace BattleMechs.Client.Message
{
    public class InvitePostGoalInfo
    {
    }
}
