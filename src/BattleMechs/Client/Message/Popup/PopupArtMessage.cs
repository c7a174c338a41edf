/*
 * Popup art by banner id: one for the header and one main.
 */
namespace BattleMechs.Client.Message.Popup
{
    public class PopupArtMessage
    {
        public string HeaderBannerId;
        public string MainBannerId;
    }
}
