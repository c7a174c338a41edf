namespace BattleMechs.Client.Message.Battle.Stats
{
    public class MechStats
    {
        public float AbilityCooldown;
        public float HpMech;
        public float HpShields;
        public MechStats NotModified;
        public float Speed;
    }
}
