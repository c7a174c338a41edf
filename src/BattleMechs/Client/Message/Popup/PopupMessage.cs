/*
 * A popup: id, title, description, source ids, art banners and a PopupStyle.
 */
namespace BattleMechs.Client.Message.Popup
{
    public class PopupMessage
    {
        public PopupArtMessage Art;
        public PopupStyle Style;
        public string description;
        public string id;
        public Collection<string> sourceIds;
        public string title;
    }
}
