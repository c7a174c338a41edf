namespace BattleMechs.Client.Message
{
    public enum UpgradeType
    {
        EQUIPMENT,
        MECH,
        ITEM,
        ROBOT,
        UPGRADE_TYPE_KEEPER,
        UPGRADE_TYPE_EQUIPMENT = EQUIPMENT,
        Equipment,
        Mech,
        equipment,
        mech,
    }
}
