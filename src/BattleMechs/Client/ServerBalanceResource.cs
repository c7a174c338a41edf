/*
 * Fetches balance data from the "balance" resource: GetActual puts the client's current version
 * into actual/{version}, GetVersion puts a requested version into version/{version}, and both pass
 * a BalanceMessage to onSuccess.
 */
using BattleMechs.Client.Message.balance;
using Game.Core;

namespace BattleMechs.Client
{
	public class ServerBalanceResource : AbstractResource
	{
		public ServerBalanceResource()
			: base("balance")
		{
		}

		public Holder GetActual(string currentVersion, System.Action<BalanceMessage> onSuccess, ErrorCallback onError)
		{
			var path = string.Format("actual/{0}", currentVersion);
			return DoGet(path, onSuccess, onError);
		}

		public Holder GetVersion(string requestedVersion, System.Action<BalanceMessage> onSuccess, ErrorCallback onError)
		{
			var path = string.Format("version/{0}", requestedVersion);
			return DoGet(path, onSuccess, onError);
		}
	}
}
