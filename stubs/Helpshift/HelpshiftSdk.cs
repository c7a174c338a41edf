// Stand-in for the Helpshift support SDK (Helpshift.HelpshiftSdk): accepts every call and shows
// nothing; there are never unread support messages.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		private static readonly HelpshiftSdk _instance = new HelpshiftSdk();

		public static HelpshiftSdk getInstance()
		{
			return _instance;
		}

		public void install()
		{
		}

		public void setSDKLanguage(string languageCode)
		{
		}

		public void registerDelegates()
		{
		}

		public void setUserIdentifier(string identifier)
		{
		}

		public void login(string identifier, string name, string email)
		{
		}

		public void logout()
		{
		}

		public void setNameAndEmail(string userName, string email)
		{
		}

		public void registerDeviceToken(string deviceToken)
		{
		}

		/// <summary>
		/// Always 0 here, whatever isAsync is, while the real SDK reports how many support messages
		/// are unread.
		/// </summary>
		public int getNotificationCount(bool isAsync)
		{
			return 0;
		}

		public void showFAQs(Dictionary<string, object> configMap)
		{
		}

		public void showConversation(Dictionary<string, object> configMap)
		{
		}

		public void updateMetaData(Dictionary<string, object> metaData)
		{
		}

		public void onApplicationQuit()
		{
		}
	}
}
