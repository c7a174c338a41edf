/*
 * Client calls for the quest endpoints: listing, skipping, finishing, clicking a quest link,
 * marking as read, adding progress after a video ad, and cheat calls. Each method posts or gets
 * through the base class except CheatFinish, which sends nothing.
 */
using System;
using BattleMechs.Client.Message;
using Game.Core;

namespace BattleMechs.Client
{
	public class QuestResource : AbstractResource
	{
		public QuestResource() : base("quest") {}

		public Holder List(Action<QuestList> action, ErrorCallback onError)
		{
			return DoGet("list", action, onError);
		}

		public Holder Skip(string questId, string sourceUI, Action<QuestEndResult> action, ErrorCallback onError)
		{
			// Unlike Finish, skip also sends the UI source that triggered it.
			return DoPost("skip", BeanWithId.getMessage(questId, sourceUI), action, onError);
		}

		public Holder Finish(string questId, Action<QuestEndResult> action, ErrorCallback onError)
		{
			return DoPost("finish", new BeanWithId(questId), action, onError);
		}

		public Holder ClickLink(string questId, string link, Action<BeanWithId> action, ErrorCallback onError)
		{
			return DoPost("clicklink", new IdWithString() { id = questId, value = link }, action, onError);
		}

		public Holder MarkAsRead(string questId, Action<QuestInfo> action, ErrorCallback onError)
		{
			return DoPost("mark-as-read", new BeanWithId(questId), action, onError);
		}

		public Holder CheatInc(string questId, Action action, ErrorCallback onError)
		{
			return DoPost("cheatinc", new BeanWithId(questId), action, onError);
		}

		public Holder AddProgressByVideoAd(string questId, VideoAdInGame placement, Action<QuestList> action, ErrorCallback onError)
		{
			var message = new VideoAdWatchedMessage
			{
				id = questId,
				Placement = placement.ToString()
			};
			return DoPost("video-ad", message, action, onError);
		}

		public Holder CheatFinish(string questId, Action<QuestList> action, ErrorCallback onError)
		{
			// No request is made: onError, when given, receives applicationBlocked with status -1,
			// and the method returns a null Holder.
			if (onError != null)
			{
				onError(-1, ResponseError.applicationBlocked, new Message.ErrorMessage()); 
			}
			return null;
		}
	}
}
