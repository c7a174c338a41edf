/*
 * Plays either the fade-in or the fade-out Animator state on the node's own object, chosen by a
 * visibility flag.
 */
using Solvovel.App.Components.Links;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class FadeInOutAnimation : LinkNode
	{
		/// <summary>
		/// The state names are hashed once and shared, so each Play call passes an int instead of a
		/// string.
		/// </summary>
		private static readonly int FadeInAnimation = Animator.StringToHash("fade-in");
		private static readonly int FadeOutAnimation = Animator.StringToHash("fade-out");

		private Animator Animator
		{
			get
			{
				return GetComponent<Animator>(string.Empty);
			}
		}

		public void AnimateVisibility(bool isVisible)
		{
			Animator.Play(isVisible
			    ? FadeInAnimation
			    : FadeOutAnimation);
		}
	}
}
