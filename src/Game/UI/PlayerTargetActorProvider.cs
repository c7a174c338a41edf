/*
 * Forwards the player's current aim target, as an IActor, to a configured list of components. It
 * follows player-actor changes and moves its target-change subscription to each new actor's
 * ITargetController. It pushes the current target immediately, or null when there is no actor, no
 * controller or no target.
 */
using Game.Actor;
using Game.Common;
using Game.Weapon;
using UnityEngine;

namespace Game.UI
{
	public class PlayerTargetActorProvider: MonoBehaviour
	{
		[SerializeField]
		MonoBehaviour[] _actorDependentComponents;

		ITargetController _targetController;

		void Start()
		{
			PlayerActor.InstanceChangedEvent += PlayerActorChanged;
			PlayerActorChanged(PlayerActor.instance);
		}

		void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
			// A null update is sent only while a player exists. This drops the controller
			// subscription and clears every dependent.
			if (PlayerActor.instance != null)
			{
				PlayerActorChanged(null);
			}
		}

		void PlayerActorChanged(IActor actor)
		{
			// Unsubscribes from the old controller before the field is replaced.
			if (_targetController != null)
			{
				_targetController.TargetChangedEvent -= OnTargetChanged;
			}
			if (actor != null)
			{
				_targetController = actor.FindIface<ITargetController>();
				if (_targetController != null)
				{
					_targetController.TargetChangedEvent += OnTargetChanged;
					OnTargetChanged(_targetController.target);

					return;
				}
			}
			else
			{
				_targetController = null;
			}

			// Also reached when the actor has no ITargetController. In that case FindIface has
			// already left the field null.
			OnTargetChanged(null);
		}

		void OnTargetChanged(IAimTarget target)
		{
			for (int i = 0; i < _actorDependentComponents.Length; i++)
			{
				MonoBehaviour mono = _actorDependentComponents[i];
				if (mono != null)
				{
					// Every non-null entry is cast to IActorDependent, so each listed component
					// must implement it. A target that is not an IActor is passed on as null.
					IActorDependent dependency = mono as IActorDependent;
					dependency.actor = target as IActor;
				}
			}
		}
	}
}
