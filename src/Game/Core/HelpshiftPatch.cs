using System.Collections.Generic;

namespace Game.Core
{
	/// <summary>
	/// The native side of the support SDK that HelpshiftService sets up: it is started once after
	/// the SDK's install, and hands each conversation the metadata, tags and config of the request.
	/// There is no native support library here, so the calls are kept and go no further.
	/// </summary>
	public static class HelpshiftPatch
	{
		public static bool Initialized { get; private set; }

		public static void Initialize()
		{
			Initialized = true;
		}

		public static void SetMetadataForConversation(Dictionary<string, object> metaData, string[] tags, Dictionary<string, object> config)
		{
		}
	}
}
