/*
 * Wraps the server's "identity" resource. Each method sends one named action through the base
 * class's DoPost or DoGet, passes the caller's callbacks on unchanged, and returns that call's
 * Holder.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
	public class IdentityResource : AbstractResource
	{
		public IdentityResource () : base("identity")
		{}

		public Holder Add(Identity identity, Action<BeanWithId> onOk, ErrorCallback onError)
		{
			return DoPost ("add", identity, onOk, onError);
		}

		public Holder Remove(Identity identity, Action onOk, ErrorCallback onError)
		{
			return DoPost ("remove", identity, onOk, onError);
		}

		public Holder List(Action<IdentityList> onOk, ErrorCallback onError)
		{
			return DoGet ("list", onOk, onError);
		}

		public Holder Subscribe(string pageId, string identityType, string time, Action onOk, ErrorCallback onError, bool disabled = false)
		{
			// Subscribe folds its loose arguments into one subscription message, so callers never
			// build it. Disabling is opt-in, because the flag defaults to false.
			var request = new SocialSubscriptionMessage { id = pageId, identityType = identityType, createTime = time, disable = disabled };
			return DoPost ("subscribe", request, onOk, onError);
		}
	}
}
