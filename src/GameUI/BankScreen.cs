/*
 * Before the base activation runs, each BankScreenPart child gets the "mode" and
 * "override_analitycs_key" values from Payload. TryGetValue leaves a missing key as null, and when
 * Payload is null no part is touched.
 */
using UnityEngine;
using Game.Core;
using UnityEngine.UI;

namespace GameUI
{
    public class BankScreen : UIScreen
    {
		public override void Activate () {
			_childParts.ForEach(delegate(BaseUIScreenPart part) {
				if(part as BankScreenPart != null && Payload != null){
                    string mode;
                    Payload.TryGetValue("mode", out mode);
                    string analitycsKey;
                    Payload.TryGetValue("override_analitycs_key", out analitycsKey);
                    var bankScreenPart = (BankScreenPart) part;
                    bankScreenPart.SetMode(mode);
                    bankScreenPart.SetAnalitycsKey(analitycsKey);
                }
			});
			base.Activate ();
		}
    }
}
