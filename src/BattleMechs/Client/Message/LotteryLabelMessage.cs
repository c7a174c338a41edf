/*
 * Lottery label content: an on flag, a style name, and two text lines each with an int value.
 */
namespace BattleMechs.Client.Message
{
    public class LotteryLabelMessage
    {
        public string LabelLine1;
        public string LabelLine2;
        public bool LabelOn;
        public string LabelStyle;
        public int LabelValue1;
        public int LabelValue2;
    }
}
