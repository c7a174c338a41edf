/*
 * Makes the components of a ColorModificator blink by applying multiply-add color changes in turn.
 * After a wait at the original color the components dim, then alternate between highlight and dim
 * until the blink time runs out, and the last change is then undone. StartBlinking schedules the
 * first step and joins UpdateQueue, which calls DoUpdate; each DoUpdate applies at most one step
 * once its deadline has passed. Each step is applied to the current color, so inverse and combined
 * transforms are precomputed, and every switch between states takes a single ModColor call.
 */
using UnityEngine;

namespace Game.Common
{
	public class ColorBlinker : MonoBehaviour, IUpdatable
	{
		public enum BlinkingState
		{
			BlinkingOriginal,
			BlinkingDimmed,
			BlinkingHighlighted,
			Idle,
		}

		/// <summary>
		/// Serialized as Vector4, where x, y, z and w act on r, g, b and a; a color c becomes c *
		/// multiplier + addition.
		/// </summary>
		[SerializeField]
		private Vector4 _highlightColorMultiplier;
		[SerializeField]
		private Vector4 _highlightColorAddition;
		[SerializeField]
		private Vector4 _dimColorMultiplier;
		[SerializeField]
		private Vector4 _dimColorAddition;
		[SerializeField]
		private float _blinkingDuration;
		/// <summary>
		/// The dim duration sets both the first wait at the original color and each dimmed phase;
		/// the highlight duration sets each highlighted phase.
		/// </summary>
		[SerializeField]
		private float _dimDuration;
		[SerializeField]
		private float _highlightDuration;

		/// <summary>
		/// Absolute Time.time deadlines, one for the next step and one for the end of blinking.
		/// </summary>
		private float _timeToColorModification;
		private float _timeToStopBlinking;
		private Color _dimToHighlightMultiplier;
		private Color _dimToHighlightAddition;
		private Color _highlightToDimMultiplier;
		private Color _highlightToDimAddition;
		private Color _highlightToOriginMultiplier;
		private Color _highlightToOriginAddition;
		private Color _dimToOriginMultiplier;
		private Color _dimToOriginAddition;

		[SerializeField]
		private ColorModificator _colorModificator;

		public BlinkingState blinkingState { get; private set; }

		public void StartBlinking()
		{
			StartBlinking(_blinkingDuration);
		}

		/// <summary>
		/// Restarts the schedule from now. The stop time is now plus blinkDuration, and the first
		/// step comes after _dimDuration, clamped to the stop time so a short blink still gets a
		/// step. Without a ColorModificator nothing can change, so the blinker just goes idle.
		/// </summary>
		public void StartBlinking(float blinkDuration)
		{
			if (_colorModificator == null)
			{
				StopBlinkingInternal();
			}
			else
			{
				var t = Time.time;
				_timeToStopBlinking = t + blinkDuration;
				_timeToColorModification = t + _dimDuration;
				if (_timeToStopBlinking < _timeToColorModification)
					_timeToColorModification = _timeToStopBlinking;
				blinkingState = BlinkingState.BlinkingOriginal;
				UpdateQueue.AddToUpdateQueue(this);
			}
		}

		/// <summary>
		/// Acts only while the blinker is queued. When asked, it undoes the current dim or
		/// highlight; in BlinkingOriginal the colors are already original, so nothing is applied.
		/// </summary>
		public void StopBlinking(bool modificateColorToOriginal)
		{
			if (UpdateQueue.IsUpdating(this))
			{
				if (modificateColorToOriginal && _colorModificator != null)
					switch (blinkingState)
					{
						case BlinkingState.BlinkingHighlighted:
							_colorModificator.ModColor(_highlightToOriginMultiplier, _highlightToOriginAddition);
							break;
						case BlinkingState.BlinkingDimmed:
							_colorModificator.ModColor(_dimToOriginMultiplier, _dimToOriginAddition);
							break;
					}
				StopBlinkingInternal();
			}
		}

		private void StopBlinkingInternal()
		{
			blinkingState = BlinkingState.Idle;
			UpdateQueue.RemoveFromUpdateQueue(this);
		}

		public void SetHighlightModificator(Color highlightMultiplier, Color highlightAddidtion)
		{
			_highlightColorMultiplier = highlightMultiplier;
			_highlightColorAddition = highlightAddidtion;
			UpdateBlinkModificators();
		}

		public void SetDimModificator(Color dimMultiplier, Color dimAddidtion)
		{
			_dimColorMultiplier = dimMultiplier;
			_dimColorAddition = dimAddidtion;
			UpdateBlinkModificators();
		}

		public void SetBlinkModificators(Color highlightMultiplier, Color highlightAddidtion, Color dimMultiplier, Color dimAddidtion)
		{
			_highlightColorMultiplier = highlightMultiplier;
			_highlightColorAddition = highlightAddidtion;
			_dimColorMultiplier = dimMultiplier;
			_dimColorAddition = dimAddidtion;
			UpdateBlinkModificators();
		}

		/// <summary>
		/// Inverts each transform as c = m * (1/mult) + (-add/mult), then chains inverse and
		/// forward transforms. With multiplier 2 and addition 0.1, original 0.3 becomes 0.7, and
		/// 0.7 * 0.5 - 0.05 gives 0.3 back. Multiplier components must be nonzero for the inverses
		/// to be finite.
		/// </summary>
		private void UpdateBlinkModificators()
		{
			_highlightToOriginMultiplier.r = 1f / _highlightColorMultiplier.x;
			_highlightToOriginMultiplier.g = 1f / _highlightColorMultiplier.y;
			_highlightToOriginMultiplier.b = 1f / _highlightColorMultiplier.z;
			_highlightToOriginMultiplier.a = 1f / _highlightColorMultiplier.w;
			_highlightToOriginAddition.r = -_highlightColorAddition.x * _highlightToOriginMultiplier.r;
			_highlightToOriginAddition.g = -_highlightColorAddition.y * _highlightToOriginMultiplier.g;
			_highlightToOriginAddition.b = -_highlightColorAddition.z * _highlightToOriginMultiplier.b;
			_highlightToOriginAddition.a = -_highlightColorAddition.w * _highlightToOriginMultiplier.a;

			_dimToOriginMultiplier.r = 1f / _dimColorMultiplier.x;
			_dimToOriginMultiplier.g = 1f / _dimColorMultiplier.y;
			_dimToOriginMultiplier.b = 1f / _dimColorMultiplier.z;
			_dimToOriginMultiplier.a = 1f / _dimColorMultiplier.w;
			_dimToOriginAddition.r = -_dimColorAddition.x * _dimToOriginMultiplier.r;
			_dimToOriginAddition.g = -_dimColorAddition.y * _dimToOriginMultiplier.g;
			_dimToOriginAddition.b = -_dimColorAddition.z * _dimToOriginMultiplier.b;
			_dimToOriginAddition.a = -_dimColorAddition.w * _dimToOriginMultiplier.a;

			// Dim to highlight is undo-dim followed by highlight, (c * dimInvMult + dimInvAdd) *
			// hMult + hAdd, folded into one multiplier and one addition.
			_dimToHighlightMultiplier.r = _dimToOriginMultiplier.r * _highlightColorMultiplier.x;
			_dimToHighlightMultiplier.g = _dimToOriginMultiplier.g * _highlightColorMultiplier.y;
			_dimToHighlightMultiplier.b = _dimToOriginMultiplier.b * _highlightColorMultiplier.z;
			_dimToHighlightMultiplier.a = _dimToOriginMultiplier.a * _highlightColorMultiplier.w;
			_dimToHighlightAddition.r = _dimToOriginAddition.r * _highlightColorMultiplier.x + _highlightColorAddition.x;
			_dimToHighlightAddition.g = _dimToOriginAddition.g * _highlightColorMultiplier.y + _highlightColorAddition.y;
			_dimToHighlightAddition.b = _dimToOriginAddition.b * _highlightColorMultiplier.z + _highlightColorAddition.z;
			_dimToHighlightAddition.a = _dimToOriginAddition.a * _highlightColorMultiplier.w + _highlightColorAddition.w;

			_highlightToDimMultiplier.r = _highlightToOriginMultiplier.r * _dimColorMultiplier.x;
			_highlightToDimMultiplier.g = _highlightToOriginMultiplier.g * _dimColorMultiplier.y;
			_highlightToDimMultiplier.b = _highlightToOriginMultiplier.b * _dimColorMultiplier.z;
			_highlightToDimMultiplier.a = _highlightToOriginMultiplier.a * _dimColorMultiplier.w;
			_highlightToDimAddition.r = _highlightToOriginAddition.r * _dimColorMultiplier.x + _dimColorAddition.x;
			_highlightToDimAddition.g = _highlightToOriginAddition.g * _dimColorMultiplier.y + _dimColorAddition.y;
			_highlightToDimAddition.b = _highlightToOriginAddition.b * _dimColorMultiplier.z + _dimColorAddition.z;
			_highlightToDimAddition.a = _highlightToOriginAddition.a * _dimColorMultiplier.w + _dimColorAddition.w;
		}

		private void Awake()
		{
			UpdateBlinkModificators();
			blinkingState = BlinkingState.Idle;
		}

		protected virtual void OnDestroy()
		{
			StopBlinking(false);
			UpdateQueue.RemoveFromUpdateQueue(this);
		}

		IUpdatable IUpdatable.next { get; set; }
		IUpdatable IUpdatable.prev { get; set; }

		/// <summary>
		/// Each deadline advances by adding a phase length to the previous deadline rather than to
		/// now, so a late frame shortens the next phase instead of shifting the whole schedule.
		/// </summary>
		public void DoUpdate()
		{
			var t = Time.time;
			if (_timeToColorModification <= t)
			{
				if (_colorModificator == null)
				{
					StopBlinkingInternal();
					return;
				}
				switch (blinkingState)
				{
					// Trace with dim 0.2, highlight 0.3 and blink 1.0 from time 0: dim at 0.2,
					// highlight at 0.4, dim at 0.7, highlight at 0.9 with the next deadline
					// clamped to 1.0, then at 1.0 the highlight is undone and blinking stops.
					case BlinkingState.BlinkingOriginal:
						_timeToColorModification += _dimDuration;
						if (_timeToStopBlinking < _timeToColorModification)
						{
							// If the stop time has already passed, no new change is applied; in
							// the original state there is nothing to undo.
							if (_timeToStopBlinking <= t)
							{
								StopBlinkingInternal();
								return;
							}
							else
								_timeToColorModification = _timeToStopBlinking;
						}
						_colorModificator.ModColor(_dimColorMultiplier, _dimColorAddition);
						blinkingState = BlinkingState.BlinkingDimmed;
						break;
					case BlinkingState.BlinkingDimmed:
						_timeToColorModification += _highlightDuration;
						if (_timeToStopBlinking < _timeToColorModification)
						{
							if (_timeToStopBlinking <= t)
							{
								_colorModificator.ModColor(_dimToOriginMultiplier, _dimToOriginAddition);
								StopBlinkingInternal();
								return;
							}
							else
								_timeToColorModification = _timeToStopBlinking;
						}
						_colorModificator.ModColor(_dimToHighlightMultiplier, _dimToHighlightAddition);
						blinkingState = BlinkingState.BlinkingHighlighted;
						break;
					case BlinkingState.BlinkingHighlighted:
						_timeToColorModification += _dimDuration;
						if (_timeToStopBlinking < _timeToColorModification)
						{
							if (_timeToStopBlinking <= t)
							{
								_colorModificator.ModColor(_highlightToOriginMultiplier, _highlightToOriginAddition);
								StopBlinkingInternal();
								return;
							}
							else
								_timeToColorModification = _timeToStopBlinking;
						}
						_colorModificator.ModColor(_highlightToDimMultiplier, _highlightToDimAddition);
						blinkingState = BlinkingState.BlinkingDimmed;
						break;
				}
			}
		}
	}
}
