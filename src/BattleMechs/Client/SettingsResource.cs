/*
 * Fetches the master server list and quality settings from the "settings" resource. A quality
 * request sends the stored MD5 hash, and both success and failure are funneled into one
 * QualitySettingsUpdateInfo, whose error comes from the failure callback's code or, if there is
 * none, from parsing the body as an ErrorMessage.
 */
using System;

using Game.Core;
using Game.LOD;
using BattleMechs.Client;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public class SettingsResource : AbstractResource
	{
		public SettingsResource() : base("settings")
		{
		}

		public Holder GetMasterServers(Action<MasterServersMessage> action, ErrorCallback onError)
		{
			return DoGet("servers/master", action, onError);
		}

		public Holder GetQualitySettingsFromServer(QualitySettingsUpdateRequest request, System.Action<QualitySettingsUpdateInfo> onResponse)
		{
			return DoGet<string>("quality", request.Md5Hash, (contents) =>
			{
				GetQualitySettingsResponse(contents, null, onResponse);
			}, (status, code, message) =>
			{
				GetQualitySettingsResponse(null, code, onResponse);
			});
		}

		private static void GetQualitySettingsResponse(string contents, ResponseError? code, System.Action<QualitySettingsUpdateInfo> onResponse)
		{
			// A code from the failure path wins; on success a body that parses as an ErrorMessage
			// with a known code still counts as an error.
			var error = code ?? ParseResponseErrorFromContents(contents);
			onResponse(QualitySettingsUpdateInfo.Create(error, contents));
		}

		private static ResponseError? ParseResponseErrorFromContents(string result)
		{
			ResponseError? error = null;
			try
			{
				var message = Deserialize<ErrorMessage>(result) as ErrorMessage;
				if (message == null)
				{
					return null;
				}
				// Enum.Parse throws on a name not in ResponseError; the catch turns that into
				// null, so an unknown code reads as no error.
				error = (ResponseError)Enum.Parse(typeof (ResponseError), message.code);
			}
			catch (Exception)
			{}
			return error;
		}
	}
}
