/*
 * Posts an image share request to share/image/withparams/create, sending the picture link as the
 * id and the post's source, title and description as named parameters.
 */
using System;
using Game.Core;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public class ShareLinkResource : AbstractResource
	{
		public ShareLinkResource() : base("share")
		{
		}

		public Holder ImageCreateWithParams(string pictureLink, PostInfo postInfo, Collection<IdWithString> parameters,
			Action<BeanWithId> onSuccess, ErrorCallback onError)
		{
			var message = new IdWithParams
			{
				id = pictureLink,
				parameters = new Collection<IdWithString>
				{
					new IdWithString
					{
						id = "source",
						value = postInfo.Source
					},
					new IdWithString
					{
						id = "title",
						value = postInfo.Title
					},
					new IdWithString
					{
						id = "description",
						value = postInfo.Desc
					}
				}
			};
			// Caller parameters are appended after the three fixed ones; a null list is skipped,
			// and a repeated id such as "title" becomes a second entry, not a replacement.
			if (parameters != null)
			{
				message.parameters.AddRange(parameters);
			}
			return DoPost<BeanWithId>("image/withparams/create", message, onSuccess, onError);
		}
	}
}
