namespace BattleMechs.Client.Message
{
    public class AllDronsInfoMessage
    {
        public AllDronsInfoMessage drons;
    }
}
