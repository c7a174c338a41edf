/*
 * Screen part that, while active, registers its own transform as the place where offer tooltips
 * attach, and clears it on deactivation.
 */
using Game.Core;
using GameUI;

namespace Game.Offers.UI
{
    public class OfferTooltipPresenter : BaseUIScreenPart
    {
        public override void Activate()
        {
            base.Activate();
            MenuContext.OfferTooltipsService.SetMountingPoint(gameObject.transform);   
        }

        public override void Deactivate()
        {
            // Null-checked, so deactivation still works when no tooltip service is set.
            if (MenuContext.OfferTooltipsService != null)
            {
                MenuContext.OfferTooltipsService.ResetMountingPoint();
            }
            base.Deactivate();
        }
    }
}
