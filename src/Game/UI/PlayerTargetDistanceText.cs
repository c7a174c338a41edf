/*
 * Shows the distance to the player's current target in a Text, using _format. It polls
 * distanceToTarget every 11 frames instead of listening for target events. While there is no
 * controller, the text keeps its last value.
 */
using Game.Actor;
using Game.Common;
using Game.Weapon;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class PlayerTargetDistanceText: MonoBehaviour
	{
		[SerializeField]
		string _format;

		[SerializeField]
		Text _text;

		int _skipUpdateCounter;
		ITargetController _targetController;

		void Start()
		{
			PlayerActor.InstanceChangedEvent += PlayerActorChanged;
			PlayerActorChanged(PlayerActor.instance);
		}

		void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
			_targetController = null;
		}

		void PlayerActorChanged(IActor actor)
		{
			if (actor != null)
			{
				_targetController = actor.FindIface<ITargetController>();
			}
			else
			{
				_targetController = null;
			}
		}

		public void Update()
		{
			// The counter starts at 0, so the first frame reaches -1 and updates. After the reset
			// to 10 it counts 9 down to 0 and reaches -1 again on the 11th frame.
			var skip = --_skipUpdateCounter;
			if (skip < 0)
			{
				_skipUpdateCounter = 10;
				if (_targetController != null)
				{
					// _format receives the distance as argument {0}.
					_text.text = string.Format(_format, _targetController.distanceToTarget);
				}
			}
		}
	}
}
