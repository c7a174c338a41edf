/*
 * Describes equipment: name, description, suit flags, and energy and weight requirements.
 */
namespace Game.Equipment
{
    public interface IEquipmentInfo
    {
        string GetEquipmentName();

        string GetEquipmentDesc();

        EquipmentFlags GetSuitFlags();

        float GetEnergyRequirements();

        float GetWeightRequirements();
    }
}
