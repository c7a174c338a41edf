/*
 * Keeps a weapon button reading as pressed for _delay seconds after release, since IsPressed is
 * true in both Press and Wait. A release from the touch pad starts a coroutine that returns the
 * state to Idle once the delay has passed. A new press before then stops the coroutine and goes
 * back to Press. A change of player actor stops it and resets to Idle.
 */
using System.Collections;
using Game.Actor;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameUI
{
	public class WeaponButtonDelayController : MonoBehaviour
	{
		enum State
		{
			Idle,
			Press,
			/// Was pressed and now waiting due Delay value
			Wait,
		}

		[SerializeField] private TouchPad _touchPad;
		[SerializeField] private float _delay;

		private State _state;

		private YieldInstruction _delayInstruction;
		private Coroutine _delayCoroutine;

		private void Awake()
		{
			PlayerActor.InstanceChangedEvent += PlayerActorChanged;
		}

		private void Start()
		{
			// _delay is read once here, so later changes have no effect. The same WaitForSeconds
			// object is reused by every Delay run.
			_delayInstruction = new WaitForSeconds(_delay);
		}

		private void OnEnable()
		{
			_touchPad.PointerDownEvent += OnPointerDown;
			_touchPad.PointerUpEvent += OnPointerUp;
		}

		private void OnDisable()
		{
			_touchPad.PointerDownEvent -= OnPointerDown;
			_touchPad.PointerUpEvent -= OnPointerUp;
		}

		private void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
		}

		private void PlayerActorChanged(IActor actor)
		{
			StopAllCoroutines();
			_state = State.Idle;
		}

		public void OnPointerDown(BaseEventData data)
		{
			_touchPad.OnPointerDown(data as PointerEventData);
			_state = State.Press;
		}

		public void OnPointerUp(BaseEventData data)
		{
			_touchPad.OnPointerUp(data as PointerEventData);
			_state = State.Wait;
		}

		private void OnPointerDown()
		{
			StopAllCoroutines();
			if (_state == State.Wait)
				_state = State.Press;
		}

		private void OnPointerUp()
		{
			if (_state == State.Press)
				_state = State.Wait;
			StartCoroutine(Delay());
		}

		public bool IsPressed()
		{
			return _state == State.Press || _state == State.Wait;
		}

		private IEnumerator Delay()
		{
			yield return _delayInstruction;
			_state = State.Idle;
		}
	}
}
