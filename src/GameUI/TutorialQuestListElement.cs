/*
 * Quest row that adds nothing to the base quest element.
 */
namespace GameUI
{
    public class TutorialQuestListElement : BaseQuestListElement
    {
    }
}
