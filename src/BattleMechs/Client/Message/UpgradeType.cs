namespace BattleMechs.Client.Message
{
    public enum UpgradeType
    {
        EQUIPMENT,
        MECH,
        ITEM,
        ROBOT,
        UPGRADE_TYPE_KEEPER,
        Equipment,
        Mech,
        equipment,
        mech,
        UPGRADE_TYPE_EQUIPMENT = EQUIPMENT,
    }
}
