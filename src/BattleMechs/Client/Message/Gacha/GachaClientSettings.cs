/*
 * Bundles the gacha container settings, the perma-gacha bonus state and the related popups for the
 * client.
 */
using BattleMechs.Client.Message.Popup;

namespace BattleMechs.Client.Message.Gacha
{
    public class GachaClientSettings
    {
        public Collection<GachaContainerSettings> Gachas;
        public PermaGachaBonusSettings PermaGachaBonusSettings;
        public Collection<PopupMessage> Popups;
    }
}
