using Game.Actor;
using System;

namespace Game.ActorNetwork
{
	/// <summary>
	/// Uninitialized is 0, the default before a role is assigned.
	/// </summary>
	public enum NetRole
	{
		Uninitialized,
		RemoteControlled, // объект управляется удаленно
		LocalControlledOnline, // объект управляется локально с отсылкой состояния
		LocalControlledOffline // объект управляется локально без отсылки состояния
	}

	/// <summary>
	/// Per-actor network state: owner player id, role, Photon view and a role-change event.
	/// </summary>
	public interface IActorNetwork : IActorRelated
	{
		string playerId { get; }

		NetRole netRole { get; }

		event Action<NetRole, NetRole, IActorNetwork> NetRoleChangedEvent;

		PhotonView photonView { get; }

		void ReinstantiatedRemotely();

		float ownerSerializedLocalTime { get; }
	}

	public interface INetActor : IActor
	{
		int id { get; set; }

		IActorNetwork actorNetwork { get; set; }
	}
}
