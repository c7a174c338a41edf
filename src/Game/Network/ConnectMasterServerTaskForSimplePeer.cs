/*
 * Configures a SimplePeer with the app ID and game version, then connects it straight to the
 * master server address with no name server step.
 */
using ExitGames.Client.Photon;
using System;

namespace Game.Network
{
	public class ConnectMasterServerTaskForSimplePeer : ConnectMasterServerTask
	{
		SimplePeer _peer;

		protected override PhotonPeer Peer { get { return _peer; } }

		public ConnectMasterServerTaskForSimplePeer(SimplePeer peer, string masterServerAddress, string appID, string gameVersion, Action successCallback, Action<PeerTaskFailReason> failCallback)
			: base(masterServerAddress, appID, gameVersion, successCallback, failCallback)
		{
			_peer = peer;
		}

		public override void StartOperation()
		{
			base.StartOperation();
			// Any state other than Disconnected fails the task with Unknown instead of starting a
			// second connection.
			if (_peer.PeerState != PeerStateValue.Disconnected)
			{
				OnError(PeerTaskFailReason.Unknown);
				return;
			}

			_peer.SetApp(_appID, _gameVersion);
			_peer.IsUsingNameServer = false;
			_peer.IsInitialConnect = true;

			// A false return from Connect means no connection attempt began, so the task fails at
			// once.
			if (!_peer.Connect(_masterServer, ServerConnection.MasterServer))
			{
				OnError(PeerTaskFailReason.Unknown);
			}
		}
	}
}
