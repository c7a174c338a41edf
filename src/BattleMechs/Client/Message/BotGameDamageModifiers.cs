namespace BattleMechs.Client.Message
{
    public class BotGameDamageModifiers
    {
        public Collection<float> rangeModifiers;
    }
}
