/*
 * Shows the remaining premium time after a grey localized prefix, refreshing every second while
 * the time is positive and at or below the prolongation threshold. Each enable starts a new
 * countdown and each disable stops it. When the loop ends, the label is cleared and the expiry
 * event fires.
 */
using UnityEngine;
using System.Collections;
using System;
using Game.Localization;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
	public class TimerPostCombatLabel : MonoBehaviour
	{
		#region Fields

		private Text _text;

		private IEnumerator _coroutine;

		private const string PrefixTag = "hangar/postcombat/remaining_text";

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
		}

		private void OnEnable()
		{
			_coroutine = TickCoroutine();
			StartCoroutine( _coroutine );
		}

		private void OnDisable()
		{
			if ( _coroutine != null )
				StopCoroutine( _coroutine );
		}

		#endregion

		#region Private Methods

		private IEnumerator TickCoroutine()
		{
			while ( Player.premiumRestTime > 0 && Player.premiumRestTime <= Player.premiumProlongateThreshold ) {
				// The rich-text colour tag greys only the prefix; the time keeps the text's own
				// colour.
				_text.text = "<color=#9D9D9D>" + Localization.GetText( PrefixTag, false ) + "</color> " + UIUtils.GetStringForSeconds(
								 Player.premiumRestTime );
				yield return new WaitForSeconds( 1f );
			}
			_text.text = string.Empty;
			TimerPostCombatExpiredEvent?.Invoke();
		}

		#endregion
	}
}
