namespace BattleMechs.Client.Message
{
    public class BeanWithId
    {
        public string id;
    }
}
