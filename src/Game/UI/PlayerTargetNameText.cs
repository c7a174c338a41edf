/*
 * Writes the name of the player's current target into a TextMesh. It follows player-actor changes
 * and the target-change events of that actor's ITargetController. A null target leaves the last
 * name in place.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Weapon;

namespace Game.UI
{
	public class PlayerTargetNameText: MonoBehaviour
	{
		[SerializeField]
		TextMesh _textMesh;

		ITargetController _targetController;

		void Start()
		{
			PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
			OnPlayerActorChanged(PlayerActor.instance);
		}

		void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
			if (_targetController != null)
			{
				_targetController.TargetChangedEvent -= OnTargetChanged;
				_targetController = null;
			}
		}

		void OnPlayerActorChanged(IActor actor)
		{
			// Unsubscribes from the old controller before it is replaced.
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

			OnTargetChanged(null);
		}

		void OnTargetChanged(IAimTarget target)
		{
			if (target != null)
			{
				// The target is cast to IActor, so it must be an actor for a name to be shown.
				_textMesh.text = (target as IActor).name;
			}
		}
	}
}
