/*
 * Rarity values numbered 0 to 4 by position, so reordering changes them.
 */
namespace BattleMechs.Client.Message.Gacha.Reward
{
    public enum Rarity
    {
        NORMAL,
        COMMON,
        Uncommon,
        VeryRare,
        Rare,
    }
}
