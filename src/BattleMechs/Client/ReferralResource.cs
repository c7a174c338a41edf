/*
 * Fetches referral info with a HangarClient request to 'referral/list' and a null request object,
 * bypassing the base class helpers.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
	public class ReferralResource : AbstractResource
	{
		public ReferralResource() : base("referral")
		{
		}

		public Holder List(Action<ReferralInfoMessage> onSuccess, ErrorCallback onError)
		{
			return ApplicationContext.HangarClient.Request("referral/list", null, onSuccess, onError);
		}
	}
}
