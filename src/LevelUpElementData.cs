/*
 * Payload for one entry in the level-up list. Each constructor fills exactly one of six properties
 * and leaves the others null or zero, and isValid reports whether any property holds something
 * displayable.
 */
using BattleMechs.Client;

public class LevelUpElementData
{
    public LevelUpElementData(Player.LevelUpInfo levelUp)
    {
        LevelUp = levelUp;
    }

    public LevelUpElementData(Player.FeatureFullInfo feature)
    {
        Feature = feature;
    }

    public LevelUpElementData(EquipmentFullInfo equipment)
    {
        Equipment = equipment;
    }

    public LevelUpElementData(MechFullInfo mech)
    {
        Mech = mech;
    }

    public LevelUpElementData(Price reward)
    {
        Reward = reward;
    }

    public LevelUpElementData(int premiumHours)
    {
        PremiumHours = premiumHours;
    }

    public Player.LevelUpInfo LevelUp { get; private set; }

    public Player.FeatureFullInfo Feature { get; private set; }

    public EquipmentFullInfo Equipment { get; private set; }

    public MechFullInfo Mech { get; private set; }

    public Price Reward { get; private set; }

    public int PremiumHours { get; private set; }

    /// <summary>
    /// True if any one property is set. A reward counts only when it has hard or soft currency, and
    /// premium hours count only when positive, so new LevelUpElementData(0) is invalid.
    /// </summary>
    public bool isValid()
    {
        var result = false;
        result |= LevelUp != null;
        result |= Feature != null;
        result |= Equipment != null;
        result |= Mech != null;
        result |= Reward != null && (Reward.Has(Price.CurrencyType.HARD) || Reward.Has(Price.CurrencyType.SOFT));
        result |= PremiumHours > 0;
        return result;
    }
}
