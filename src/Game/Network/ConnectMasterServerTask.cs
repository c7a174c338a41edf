/*
 * Base for tasks that connect a Photon peer to a master server: it keeps the address, app ID and
 * game version for subclasses, which supply the peer and start the connection.
 */
using ExitGames.Client.Photon;
using System;

namespace Game.Network
{
	public abstract class ConnectMasterServerTask : PeerTask
	{
		protected string _masterServer;
		protected string _appID;
		protected string _gameVersion;

		protected abstract PhotonPeer Peer { get; }

		public ConnectMasterServerTask(string masterServerAddress, string appID, string gameVersion, Action successCallback, Action<PeerTaskFailReason> failCallback)
			: base(successCallback, failCallback, 30 * 1000)
		{
			_appID = appID;
			_gameVersion = gameVersion;
			_masterServer = masterServerAddress;
		}

		/// <summary>
		/// Responses with any other operation code are dropped, so only an Authenticate response
		/// reaches the base success handling.
		/// </summary>
		protected override void OnOperationSuccess(OperationResponse operationResponse)
		{
			if (operationResponse.OperationCode == OperationCode.Authenticate)
			{
				base.OnOperationSuccess(operationResponse);
			}
		}

		public override string ToString()
		{
			return string.Format("{0} gameServer:[{1}]", _logTag, _masterServer);
		}
	}
}
