/*
 * Scratch card settings: a banner switch, a link and the link's description.
 */
namespace BattleMechs.Client.Message
{
    public class ScratchCardsConfigMessage
    {
        public bool ScratchCardsBannerEnabled;
        public string ScratchCardsLink;
        public string ScratchCardsLinkDescription;
    }
}
