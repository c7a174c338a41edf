/*
 * Groups the skin, equipment and mech type catalogues into one message. Skins use a List, while
 * the other two use a Collection.
 */
using System.Collections.Generic;
namespace BattleMechs.Client.Message
{
    public class AllTypesMessage
    {
        public List<SkinTypeMessage> skinTypes;
        public Collection<EquipmentFullTypeMessage> equipmentTypes;
        public Collection<MechFullTypeMessage> mechTypes;
    }
}
