/*
 * Counts down the player's remaining premium time on a Text component, updating once a second
 * while the time is positive and within the prolongation threshold. The coroutine is created once
 * in Awake, then stopped and started again as the object is disabled and enabled. When the loop
 * ends, the component shows the expired text, prepares a fresh coroutine and raises the expiry
 * event.
 */
using UnityEngine;
using System.Collections;
using System;
using Game.Localization;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
	public class TimerPostCombat : MonoBehaviour
	{
		#region Fields

		private Text _text;

		private IEnumerator _coroutine;

		/// <summary>
		/// Localization key shown above the time; when it is empty, only the time is shown.
		/// </summary>
		[SerializeField] private string _format;

		[SerializeField] private string _expiredText;
	
		[SerializeField] private bool _uppercase;

		#endregion

		#region Public Events

		public event Action TimerPostCombatExpiredEvent;

		#endregion

		#region Unity Methods

		protected virtual void Awake()
		{
			if ( _text == null ){
				_text = GetComponent< Text >();
			}
			// The first enumerator is created in Awake. A finished run replaces it with a fresh one,
			// so a later OnEnable restarts the countdown.
			_coroutine = TickCoroutine(); 
		}

		private void OnEnable()
		{
			StartCoroutine( _coroutine );
		}

		private void OnDisable()
		{
			StopCoroutine( _coroutine );
		}

		#endregion

		#region Private Methods

		private IEnumerator TickCoroutine()
		{
			// If the premium time is already outside the range, the expired text appears on the
			// first run.
			while ( Player.premiumRestTime > 0 && Player.premiumRestTime <= Player.premiumProlongateThreshold ) {
				_text.text = string.IsNullOrEmpty( _format ) 
							 ? UIUtils.GetStringForSeconds( Player.premiumRestTime )
							 : Localization.GetText( _format ) + "\n" + UIUtils.GetStringForSeconds( Player.premiumRestTime );
				yield return new WaitForSeconds( 1f );
			}
			_text.text =  Localization.GetText( _expiredText, _uppercase );
			_coroutine = TickCoroutine();
			TimerPostCombatExpiredEvent?.Invoke();
		}

		#endregion
	}
}
