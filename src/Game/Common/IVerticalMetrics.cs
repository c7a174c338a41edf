/*
 * Reports a top and a bottom vertical offset together through two out parameters.
 */
namespace Game.Common
{
    public interface IVerticalMetrics
    {
        void GetVerticalOffsets(out float topOffset, out float bottomOffset);
    }
}
