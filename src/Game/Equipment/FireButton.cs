/*
 * Four corner fire buttons numbered 0 to 3, with two negative special values below them.
 */
namespace Game.Equipment
{
    public enum FireButton
    {
        NoButton = -2,
        SlotIndex = -1,
        BOTTOM_LEFT = 0,
        BOTTOM_RIGHT,
        TOP_LEFT,
        TOP_RIGHT
    }
}
