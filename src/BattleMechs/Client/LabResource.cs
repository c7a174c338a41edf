/*
 * Sends laboratory actions to the "lab" resource through the base class's DoPost. Every call,
 * including GetLab, is a POST whose success callback receives a LaboratoryMessage. The two add
 * calls and Boost can carry an analytics tag for the UI that made the request.
 */
using System;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public class LabResource : AbstractResource
	{
		public LabResource() : base("lab")
		{
		}

		public global::Game.Core.Holder GetLab(Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			// The body is a bare object, so the action is POSTed even though it only reads state.
			return DoPost("get", new object(), action, onError);
		}

		public global::Game.Core.Holder AddSimple(int price, string source, Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			var message = new BeanWithInt(price);
			// An analytics bundle is added only for a non-empty source, so a null or "" source
			// sends the price alone.
			if (!string.IsNullOrEmpty(source))
			{
				message.analyticBundle = new AnalyticBundle(source);
			}
			return DoPost("addsimple", message, action, onError);
		}

		public global::Game.Core.Holder AddPremium(int price, string source, Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			var message = new BeanWithInt(price);
			if (!string.IsNullOrEmpty(source))
			{
				message.analyticBundle = new AnalyticBundle(source);
			}
			return DoPost("addpremium", message, action, onError);
		}

		public global::Game.Core.Holder Boost(long researchId, string sourceUI, Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			// Boost sends the research id as a string inside an id message together with the UI
			// source. Absorb and CheatSkip instead send the same id as a long.
			return DoPost("boost", BeanWithId.getMessage(researchId.ToString(), sourceUI), action, onError);
		}

		public global::Game.Core.Holder Absorb(long researchId, Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			return DoPost("absorb", new BeanWithLong(researchId), action, onError);
		}

		public global::Game.Core.Holder CheatSkip(long researchId, Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			return DoPost("cheat/skip", new BeanWithLong(researchId), action, onError);
		}

		public global::Game.Core.Holder CheatLevelUp(Action<LaboratoryMessage> action, ErrorCallback onError)
		{
			return DoPost("cheat/levelup", new object(), action, onError);
		}

	}
}
