namespace BattleMechs.Client.Message
{
    public enum UpgradeType
    {
        EQUIPMENT,
        MECH,
        ITEM,
        // The other spellings the server and the code use for the same two kinds: equal values.
        UPGRADE_TYPE_KEEPER = MECH,
        ROBOT = MECH,
        Equipment = EQUIPMENT,
        Mech = MECH,
        equipment = EQUIPMENT,
        mech = MECH,
        UPGRADE_TYPE_EQUIPMENT = EQUIPMENT,
    }
}
