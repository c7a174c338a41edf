namespace BattleMechs.Client.Message
{
    public class AllTypesMessage
    {
        public Collection<EquipmentFullTypeMessage> equipmentTypes;
        public Collection<MechFullTypeMessage> mechTypes;
    }
}
