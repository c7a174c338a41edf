/*
 * One tutorial highlight: the element id and a terminator flag.
 */
namespace BattleMechs.Client.Message
{
    public class TutorialHighlights
    {
        public string elementId;
        public bool terminator;
    }
}
