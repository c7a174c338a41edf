/*
 * A screen that keeps all of UIScreen's behaviour unchanged.
 */
namespace GameUI
{
    public class LaboratoryScreen : UIScreen
    {
    }
}
