/// <summary>
/// Names of networking callbacks, one value per event: connecting and disconnecting, lobbies and
/// rooms, players joining or leaving, property changes, serialization, instantiation, friend lists
/// and failures.
/// </summary>
public enum PhotonNetworkingMessage
{
	OnConnectedToPhoton,
	OnLeftRoom,
	OnMasterClientSwitched,
	OnPhotonCreateRoomFailed,
	OnPhotonJoinRoomFailed,
	OnCreatedRoom,
	OnJoinedLobby,
	OnLeftLobby,
	OnDisconnectedFromPhoton,
	OnConnectionFail,
	OnFailedToConnectToPhoton,
	OnReceivedRoomListUpdate,
	OnJoinedRoom,
	OnPhotonPlayerConnected,
	OnPhotonPlayerDisconnected,
	OnPhotonRandomJoinFailed,
	OnConnectedToMaster,
	OnPhotonSerializeView,
	OnPhotonInstantiate,
	OnPhotonMaxCccuReached,
	OnPhotonCustomRoomPropertiesChanged,
	OnPhotonPlayerPropertiesChanged,
	OnUpdatedFriendList,
	OnCustomAuthenticationFailed,
	OnWebRpcResponse,
}
