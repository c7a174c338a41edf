/*
 * A click-wait state that advances only if the ability's ChargeContainer grants _chargeConsumption
 * charges; otherwise the click is ignored.
 */
using UnityEngine;
using Game.Abilities.Components;

namespace Game.Abilities.States.Charges
{
    public class AbilityStateWaitForClickWithCharges : AbilityStateWaitForClick
    {
    	[SerializeField]
    	int _chargeConsumption = 1;

	    public override void UpdateState()
	    {
	    	if(_ability.ChargeContainer.TryGrabCharges(_chargeConsumption))
	    	{
	        	base.UpdateState();
	        }
	        else
	        {
	        }
	    }
	}
}
