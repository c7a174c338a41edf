/*
 * Describes a buff type: ID, kind, type, classifier, duration, personal and clan percentages,
 * prices and shop visibility.
 */
namespace BattleMechs.Client.Message.Buff
{
    public class BuffInfo
    {
        public decimal ClanPercentage;
        public string Classifier;
        public long Duration;
        public string Id;
        public string Kind;
        public decimal Percentage;
        public Collection<IdWithLong> Prices;
        public bool ShowInShop;
        public string Type;
    }
}
