/*
 * Wrapper whose only field is an InvitePostGoalInfo; QuestInfo.goalInfo holds it.
 */
namespace BattleMechs.Client.Message
{
    public class GoalInfo
    {
        public InvitePostGoalInfo invitePost;
    }
}
