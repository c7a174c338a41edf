/*
 * Lets a component be given, and report, the equipment it belongs to.
 */
namespace Game.Equipment
{
    public interface IEquipmentComponent
    {
        IEquipment Equipment
        {
            get;
            set;
        }
    }
}
