/*
 * Plain reward record holding exp, hard and soft amounts, an item id and a title.
 */
namespace BattleMechs.Client.Message
{
    public class GarageReward
    {
        public int exp;
        public int hard;
        public string itemId;
        public int soft;
        public string title;
    }
}
