/*
 * Adds or installs a skin on a mech by posting a SkinMessage to skin/add or skin/install. Add can
 * also ask for activation and attaches an analytics bundle only when a source is given; Install
 * sends just the mech and skin ids.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
	public class SkinResource : AbstractResource
	{
		public SkinResource() : base("skin")
		{
		}

		public Holder Add(string mechId, string skinId, bool shouldActivate, string source, Action<SkinResponseMessage> onSuccess, ErrorCallback onError)
		{
			var message = new SkinMessage
			{
				id = mechId,
				skin = skinId,
				activate = shouldActivate
			};
			if (!string.IsNullOrEmpty(source))
			{
				message.analyticBundle = new AnalyticBundle(source);
			}
			return DoPost("add", message, onSuccess, onError);
		}

		public Holder Install(string mechId, string skinId, Action<SkinResponseMessage> onSuccess, ErrorCallback onError)
		{
			var message = new SkinMessage
			{
				id = mechId,
				skin = skinId
			};
			return DoPost("install", message, onSuccess, onError);
		}
	}
}
