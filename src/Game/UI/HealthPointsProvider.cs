/*
 * Feeds an actor's health into the view components in _healthViewComponents. Setting actor
 * unsubscribes from the previous damage controller and subscribes to the new one's HPChangedEvent;
 * each change is pushed after _waitBeforeApply seconds by a coroutine that captures hp and maxHP
 * at event time. While the component is disabled, controller-driven updates are dropped, and
 * OnEnable pushes the current values again.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class HealthPointsProvider : MonoBehaviour, IActorDependent
	{
		[SerializeField]
		private MonoBehaviour[] _healthViewComponents;

		[SerializeField]
		private float _waitBeforeApply;

		private IDamageController _damageController;

		private bool _enabled;

		/// <summary>
		/// Handles of pending delayed updates; each one removes an entry when it fires, and
		/// detaching clears the rest.
		/// </summary>
		private readonly Queue<Coroutine> _updateHpCoroutines = new Queue<Coroutine>();

		private void OnEnable()
		{
			_enabled = true;
			if (_damageController != null)
			{
				UpdateHP(_damageController);
			}
		}

		private void OnDisable()
		{
			_enabled = false;
		}

		public IActor actor
		{
			set
			{
				Deattach();
				Attach(value);
				if (_damageController != null)
				{
					UpdateHP(_damageController);
				}
				else
				{
					// No actor or no damage controller shows 0 of 1, written even while disabled
					// because it bypasses the enabled check.
					UpdateHP(0f, 1f);
				}
			}
		}

		private void Attach(IActor actor)
		{
			if (actor == null)
			{
				return;
			}
			_damageController = actor.FindIface<IDamageController>();
			Subscribe();
		}

		private void Deattach()
		{
			Unsubscribe();
			_damageController = null;
			// Stops every coroutine on this component, dropping delayed updates for the old actor.
			StopUpdateHpCoroutines();
		}

		private void Subscribe()
		{
			if (_damageController != null)
			{
				_damageController.HPChangedEvent += Damaged;
			}
		}

		private void Unsubscribe()
		{
			if (_damageController != null)
			{
				_damageController.HPChangedEvent -= Damaged;
			}
		}

		private void OnDestroy()
		{
			Deattach();
		}

		private void Damaged(IDamageController damageController, DamageInfo damageInfo)
		{
			UpdateHP(damageController, _waitBeforeApply);
		}

		private void UpdateHP(IDamageController damageController, float waitBeforeApply = 0f)
		{
			if (!_enabled)
			{
				return;
			}
			if (waitBeforeApply > 0f)
			{
				Coroutine coroutine = StartCoroutine(UpdateHpWithDelay(damageController.hp, damageController.maxHP, waitBeforeApply));
				if (coroutine != null)
				{
					_updateHpCoroutines.Enqueue(coroutine);
				}
			}
			else
			{
				UpdateHP(damageController.hp, damageController.maxHP);
			}
		}

		private IEnumerator UpdateHpWithDelay(float hp, float maxHp, float waitBeforeApply)
		{
			yield return new WaitForSeconds(waitBeforeApply);
			_updateHpCoroutines.Dequeue();
			UpdateHP(hp, maxHp);
		}

		private void UpdateHP(float hp, float maxHp)
		{
			for (int i = 0; i < _healthViewComponents.Length; i++)
			{
				IFloatValueDependent floatValueDependent = _healthViewComponents[i] as IFloatValueDependent;
				IRangeDependent rangeDependent = floatValueDependent as IRangeDependent;
				// Range-aware views get the new max before the value, so with min 0, hp 30 and max
				// 120 an ImageFloatValueRange fills to 0.25.
				if (rangeDependent != null)
				{
					rangeDependent.max = maxHp;
				}
				floatValueDependent.floatValue = hp;
			}
		}

		private void StopUpdateHpCoroutines()
		{
			StopAllCoroutines();
			if (_updateHpCoroutines != null)
			{
				_updateHpCoroutines.Clear();
			}
		}
	}
}
