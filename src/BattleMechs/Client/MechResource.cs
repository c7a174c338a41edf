/*
 * Sends mech actions to the "mech" resource through the base class's DoPost and DoGet. Buy,
 * install, upgrade, sell and video upgrade are POSTs, and the two Info overloads are GETs. Each
 * method builds its request message and returns the resulting Holder.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
	public class MechResource : AbstractResource
	{
		public MechResource():base("mech")
		{
		}

		public Holder BuyMech (string mechTypeId, int preset, int slot, string source, Action<MechBuyMessage> onSuccess, ErrorCallback onError)
		{
			// The same id-plus-slot message serves Buy and Install. Here the id is a mech type,
			// and the preset index is set after construction.
			var request = new IdWithSlotMessage(mechTypeId, slot);
			request.PresetIndex = preset;
			// The analytics bundle is attached only when source is non-empty.
			if (!string.IsNullOrEmpty(source))
			{
				request.analyticBundle = new AnalyticBundle(source);
			}
			return DoPost ("buy", request, onSuccess, onError);
		}

		public Holder Install(string mechId, int preset, int slot, Action action, ErrorCallback onError)
		{
			IdWithSlotMessage request = new IdWithSlotMessage(mechId, slot);
			request.PresetIndex = preset;
			return DoPost ("install", request, action, onError);
		}

		public Holder Info(string mechId, Action<MechMessage> action, ErrorCallback onError)
		{
			// The mech id travels as an extra GET argument. The overload below, with no id, asks
			// for "all" mechs instead.
			return DoGet ("info", mechId, action, onError);
		}

		public Holder Info(Action<MechMessageList> action, ErrorCallback onError)
		{
			return DoGet ("all", action, onError);
		}

		public Holder Upgrade(string mechId, string typeId, int level, string sourceUI, Action<UpgradeResponse> action, ErrorCallback onError)
		{
			// Upgrade, SkipUpgrade and FastUpgrade build an identical message with
			// IdWithType.getMessage. They differ only in the action path and the response type.
			return DoPost("upgrade2", IdWithType.getMessage(mechId, typeId, level, sourceUI), action, onError);
		}

		public Holder SkipUpgrade(string mechId, string typeId, int level, string sourceUI, Action<UpgradeEndResponse> action, ErrorCallback onError)
		{
			return DoPost("skipupgrade2", IdWithType.getMessage(mechId, typeId, level, sourceUI), action, onError);
		}

		public Holder FastUpgrade(string mechId, string typeId, int level, string sourceUI, Action<UpgradeEndResponse> action, ErrorCallback onError)
		{
			return DoPost("fastupgrade2", IdWithType.getMessage(mechId, typeId, level, sourceUI), action, onError);
		}

		public Holder Sell(string id, Action<SellResponse> action, ErrorCallback onError)
		{
			return DoPost("sell", new BeanWithId(id), action, onError);
		}

		public Holder UpgradeByVideo(string mechId, VideoAdInGame placement, Action<UpgradeResponse> action, ErrorCallback onError)
		{
			var request = new VideoAdWatchedMessage
			{
				id = mechId,
				Placement = placement.ToString(),
			};
			return DoPost("upgrade/by-video", request, action, onError);
		}

	}
}
