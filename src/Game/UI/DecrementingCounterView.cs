/*
 * Counts Value down to zero in a coroutine run by ApplicationContext.CoroutineRunner, writing the
 * rounded-up remaining seconds to a Text each frame. Setting Value starts or stops the countdown;
 * the overridable hooks and the three Action properties report start, stop and finish.
 */
using Game.Core;
using Scripts.Utils;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class DecrementingCounterView : MonoBehaviour
	{
        [SerializeField]
		private float _value;

        [SerializeField]
		private Text _text;

		private Coroutine _countdownCoroutine;

        public Action OnCountdownStarted { get; set; }

        public Action OnCountdownStopped { get; set; }

        public Action OnCountdownFinished { get; set; }

        public float Value {
			get
			{
				return _value;
			}
			set
			{
				// Negative input clamps to zero; an unchanged value does nothing, and a positive
				// one while counting only replaces the time left.
				value = Mathf.Max(value, 0f);
				if (_value != value)
				{
					_value = value;
					if (_value > 0f)
					{
						if (!Counting)
						{
							StartCountdown();
						}
					}
					else
					{
						StopCountdown();
					}
				}
			}
		}

		public bool Counting
		{
			get
			{
				return _countdownCoroutine != null;
			}
		}

		protected virtual void Awake()
		{
			if (_value < 0f)
			{
				_value = 0f;
			}
			else if (_value > 0f)
			{
				StartCountdown();
			}
		}

		protected virtual void OnDestroy()
		{
			if (Counting)
			{
				// The coroutine belongs to the shared runner, so it is stopped explicitly here.
				StopCountdown();
			}
		}

		protected void Show()
		{
			base.gameObject.SetActive(true);
		}

		protected void Hide()
		{
			base.gameObject.SetActive(false);
		}

		protected virtual string Stringify(int count)
		{
			return count.ToString();
		}

		private void StartCountdown()
		{
			_countdownCoroutine = ApplicationContext.CoroutineRunner.Start(CountdownCoroutine());
			CountdownStarted();

			OnCountdownStarted.SafeInvoke();
		}

		private void StopCountdown()
		{
			// Skips the runner call when it is gone, but still clears the handle and reports the
			// stop.
			if (ApplicationContext.CoroutineRunner != null)
			{
				ApplicationContext.CoroutineRunner.Stop(_countdownCoroutine);
			}
			_countdownCoroutine = null;
			CountdownStopped();

			OnCountdownStopped.SafeInvoke();
		}

		private void UpdateText()
		{
			// Rounds up, so 2.3 seconds left shows 3 and only exactly zero shows 0.
			_text.text = Stringify(Mathf.CeilToInt(Value));
		}

		protected virtual void CountdownStarted()
		{
		}

		protected virtual void CountdownStopped()
		{
		}

		protected virtual void CountdownFinished()
		{
		}

		private IEnumerator CountdownCoroutine()
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame();
			
			UpdateText();
			while (true)
			{
				yield return wait;
				_value = Mathf.Max(_value - Time.deltaTime, 0f);
				UpdateText();
				if (_value <= 0f)
				{
					break;
				}
			}
			// Cleared before the hooks so Counting is already false inside CountdownFinished and
			// its listeners.
			_countdownCoroutine = null;
			CountdownFinished();

			OnCountdownFinished.SafeInvoke();
		}
	}
}
