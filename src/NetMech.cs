/*
 * Sets up a mech's network pieces when it awakes: a dynamics observer in slot 0, equipment and
 * damage components, and a shooting observer in slot 1. Each piece is created by a virtual method,
 * so a subclass can replace one while the order stays the same.
 */
using UnityEngine;
using Game;
using Game.Common;
using Game.ActorNetwork;
using Game.Actor;
using Scripts.Utils;

[AddComponentMenu("Game/Mech/Net Mech")]
[RequireComponent(typeof(Mech))]
public class NetMech : ActorNetwork
{
		protected override void Awake()
		{
				base.Awake();

				// Destructed actors get no network components.
				if (actor != null && actor.actorState != ActorState.Destructed)
				{
						INetObserver observer = InitNetDynamics();
						SetObserver(0, observer);

					  	InitNetEquipment();
					  	InitNetDamage();
						observer = InitNetShooting();
						SetObserver(1, observer);
				}
		}

		protected virtual INetObserver InitNetDynamics()
		{
				return new NetMechDynamics{actor = actor};
		}

		protected virtual void InitNetEquipment()
		{
				var equip = gameObject.SafeAddComponent<NetEquipment>();
				equip.actor = actor;
		}

		protected virtual void InitNetDamage()
		{
		    	gameObject.SafeAddComponent<NetDamage>();
		}

		protected virtual INetObserver InitNetShooting()
		{
				// The shooting observer is sized by the mech's slot count, so actor must be a Mech
				// here.
				return new NetShooting((actor as Mech).GetSlotsCount()){actor = actor};
		}

		[RPC]
		protected override void RemoteRegister(int id)
		{
				base.RemoteRegister(id);
		}

		[RPC]
		protected override void RequestRegistry()
		{
				base.RequestRegistry();
		}
}
