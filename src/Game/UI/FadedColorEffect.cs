/*
 * Applies the inspector-set color multiplier and addition through the base ColorModificator when
 * Fade is called.
 */
using Game.Common;
using UnityEngine;

namespace Game.UI
{
	public class FadedColorEffect : ColorModificator
	{
		[SerializeField]
		private Vector4 _fadeColorMultiplier;

		[SerializeField]
		private Vector4 _fadeColorAddition;

		public void Fade()
		{
			ModColor(_fadeColorMultiplier, _fadeColorAddition);
		}
	}
}
