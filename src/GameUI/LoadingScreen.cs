/*
 * Its Activate and Deactivate only call the base behaviour.
 */
namespace GameUI
{
    public class LoadingScreen : UIScreen
    {
        public override void Activate()
        {
            base.Activate();
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }
    }
}
