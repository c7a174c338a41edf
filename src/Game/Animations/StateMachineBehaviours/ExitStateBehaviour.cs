/*
 * Each time the animator leaves the state this behaviour is attached to, it dispatches the
 * serialized _exited event.
 */
using UnityEngine;

namespace Game.Animations.StateMachineBehaviours
{
	public class ExitStateBehaviour : StateMachineBehaviour
	{
		[SerializeField]
		private PersistentEvent _exited;

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			_exited.Dispatch();
		}
	}
}
