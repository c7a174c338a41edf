/*
 * Gives a gold chest count plus current and limit progress as doubles.
 */
namespace BattleMechs.Client.Message.Gacha
{
    public class PermaGachaBonusSettings
    {
        public int GoldChests;
        public double ProgressCurrent;
        public double ProgressLimit;
    }
}
