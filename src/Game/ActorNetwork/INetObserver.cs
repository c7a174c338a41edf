/*
 * Paired hooks that write and read an object's state through a PhotonBitStream passed by ref.
 */
using Game.Network;

namespace Game.ActorNetwork {
	public interface INetObserver 
	{
		void NetworkSerialize(ref PhotonBitStream stream, PhotonMessageInfo info);
		
		void NetworkDeserialize(ref PhotonBitStream stream, PhotonMessageInfo info);
	}
}
