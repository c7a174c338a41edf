/*
 * Holds a pool of charges that callers spend and that refills over real time. Awake sets the
 * cooldown and disables the component. OnActorStart enables it and records the start time, so
 * Update only ticks after the actor starts. On each frame where Regenerating is true, Update takes
 * the elapsed time off the cooldown and adds a batch of charges when the cooldown runs out.
 * Callers spend charges with TryGrabCharges and can pause refilling by registering blocker
 * objects. The threshold subclass switches the _regenerating flag on and off as the charge count
 * crosses two levels.
 */
using Game.Actor;
using Game.Common;
using Scripts.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.States.Charges
{
	public class ChargeContainer : BehaviourActorComponent
	{
		public event Action<int> ChargesCountChanged;
		
		[SerializeField]
		protected int _charges;
		[SerializeField]
		protected int _maxCharges;
		[SerializeField]
		private int _chargesRegeneratedPerPeriod = 1;
		[SerializeField]
		private float _regenerationPeriod;
		
		[SerializeField]
		protected bool _regenerating = true;
		
		private readonly List<object> _regenerationBlockers = new List<object>(2);
		private float _prevTime;
		private float _currentTime;
		
		public virtual int Charges
		{
			get { return _charges; }
			protected set
			{
				// With a maximum of 3, a value of 5 becomes 3. The event fires on every
				// assignment, even when the count does not change.
				_charges = Mathf.Clamp(value, 0, _maxCharges);
				ChargesCountChanged.SafeInvoke(_charges);
			}
		}

		public int MaxCharges
		{
			get { return _maxCharges; }
		}

		public float RegenerationPeriod
		{
			get { return _regenerationPeriod; }
		}

		public float RegenerationCooldown { get; private set; }

		/// <summary>
		/// Regeneration should be disabled, if
		/// charges are full OR
		/// by _regenerating flag OR by blockers.
		/// </summary>
		public bool Regenerating
		{
			get { return _regenerating && _charges < _maxCharges && _regenerationBlockers.Count == 0; }
		}

		public override void OnActorStart()
		{
			enabled = true;
			// Setting this here makes the first Update measure time from the actor's start, not
			// from application launch.
			_prevTime = Time.realtimeSinceStartup;
		}

		public bool TryGrabCharges(int count = 1)
		{
			// A count below 1 is raised to 1, so TryGrabCharges(0) still takes one charge.
			count = Mathf.Max(1, count);
			if (Charges < count)
			{
				return false;
			}
			
			Charges -= count;
			return true;
		}

		public void BlockRegeneration(object source)
		{
			// Duplicate sources are ignored, so one UnblockRegeneration call from a source removes
			// its block.
			if (!_regenerationBlockers.Contains(source))
			{
				_regenerationBlockers.Add(source);
			}
		}

		public void UnblockRegeneration(object source)
		{
			_regenerationBlockers.Remove(source);
		}

		protected virtual void Awake()
		{
			RegenerationCooldown = _regenerationPeriod;
			enabled = false;
			actor = Iface.FindIface<IActor>(transform.root.gameObject);
		}

		private void Update()
		{
			// Real time is used, so Time.timeScale does not change the refill speed.
			_currentTime = Time.realtimeSinceStartup;
			if (Regenerating)
			{
				RegenerationCooldown -= (_currentTime - _prevTime);
				// With a period of 2 and frame steps of 0.5, the fourth step reaches zero, adds
				// the batch and resets the cooldown to 2. Any overshoot past zero is lost. While
				// regeneration is off, the cooldown keeps its value, and _prevTime still advances,
				// so paused time is not counted.
				if (RegenerationCooldown < float.Epsilon)
				{
					RegenerationCooldown = _regenerationPeriod;
					Charges += _chargesRegeneratedPerPeriod;
				}
			}
			_prevTime = _currentTime;
		}
	}

	public class ChargeContainerWithRegenerationThreshold : ChargeContainer
	{
		[SerializeField]
		private int _allowRegenerationAt;
		
		[SerializeField]
		[Tooltip("Negative values will be converted into Max Charges")]
		private int _forbidRegenerationAt = -1;

		public override int Charges
		{
			get { return base.Charges; }
			protected set
			{
				// The base setter clamps the value and raises the event before Check runs, so
				// listeners see the new count before the flag changes.
				base.Charges = value;
				Check();
			}
		}
		
		protected override void Awake()
		{
			base.Awake();

			// With 5 max charges, allow 1 and forbid -1, forbid becomes 5: refilling stops at 5
			// and starts again once the count drops to 1 or below.
			if (_forbidRegenerationAt < 0)
			{
				_forbidRegenerationAt = MaxCharges;
			}
			
			_allowRegenerationAt = Mathf.Clamp(_allowRegenerationAt, 0, _forbidRegenerationAt);
			Check();
		}
		
		private void Check()
		{
			if (_regenerating)
			{
				if (_charges >= _forbidRegenerationAt)
				{
					_regenerating = false;
				}
			}
			else if (_charges <= _allowRegenerationAt)
			{
				_regenerating = true;
			}
		}
	}
}
