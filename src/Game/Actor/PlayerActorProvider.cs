/*
 * Passes the current player actor to a serialized component cast to IActorDependent, once on
 * enable and again on every change while enabled.
 */
using UnityEngine;
using Game.Actor;

namespace Game.Actor
{
	public class PlayerActorProvider : MonoBehaviour
	{
		void OnEnable ()
		{
			PlayerActor.InstanceChangedEvent += PlayerActorChanged;
			SetActor (PlayerActor.instance);
		}

		void OnDisable ()
		{
			PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
		}

		void PlayerActorChanged (IActor actor)
		{
			SetActor (actor);
		}

		void SetActor (IActor actor)
		{
			((IActorDependent)_actorDependentComponent).actor = actor;
		}

		[SerializeField]
		MonoBehaviour _actorDependentComponent;
	}
}
