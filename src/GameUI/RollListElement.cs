/*
 * Drives the appearance animation of a reward roll list item. PlayShowAnimation plays a sound,
 * creates new background and shine objects inactive, and plays the show clip; ShowBg,
 * ShowShineEffect and GetBGCanvasGroup use those objects, so they must run after it, and
 * AnimationFinished reports completion to the stored callback. PlayHideAnimation plays the hide
 * clip unless the last show asked to skip it. OnDisable saves how far the hide clip had played so
 * OnEnable can resume it from there.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

namespace GameUI
{

	[Serializable]
	public class RollListElementData : BaseListElementData
	{
		public string Test;
	}

	public class RollListElement : BaseListElement
	{
		public Text text;

		public GameObject AnimatedBGPrefab;
		public GameObject ShinePrefab;

		public Transform _bgRoot;
		public Transform _ShineRoot;

		public Animation _PrizeAppearanceAnimation;

		public AnimationClip _showClip;
		public AnimationClip _hideClip;

		private GameObject _bg;
		private GameObject _shine;

		private Action _onAnimationFinished;

		private float _animationTime;

		private bool _needHide = true;

		public void PlayShowAnimation(bool needHide = true, Action onAnimationFinished = null)
		{
			UISoundsController.instance.PlaySound(UISounds.RewardGacha);

			// The copies start inactive at the scene root; ShowBg and ShowShineEffect later
			// activate them and move them under their roots.
			_bg = GameObject.Instantiate(AnimatedBGPrefab);
			_shine = GameObject.Instantiate(ShinePrefab);

			_bg.SetActive(false);
			_shine.SetActive(false);

			_onAnimationFinished = onAnimationFinished;
            
	        _needHide = needHide;

            _PrizeAppearanceAnimation.Play(_showClip.name);

		}

        public void PlayHideAnimation()
        {
            if (_needHide)
            {
                _PrizeAppearanceAnimation.Play(_hideClip.name);
            }

            // Resetting to true means a skip requested by one show applies only to the next hide.
            _needHide = true;
        }
			

		public void ShowBg()
		{
			_bg.SetActive(true);
			// With worldPositionStays false the prefab keeps its local transform relative to the
			// new root.
			_bg.transform.SetParent(_bgRoot, false);
		}

		public void ShowShineEffect()
		{
			_shine.SetActive(true);
			_shine.transform.SetParent(_ShineRoot, false);
		}

		public void AnimationFinished()
		{
			if (_onAnimationFinished != null)
				_onAnimationFinished();
		}

		public CanvasGroup GetBGCanvasGroup()
		{
			return _bg.GetComponent<CanvasGroup>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if(_animationTime > 0)
			{
				_PrizeAppearanceAnimation[_hideClip.name].time = _animationTime;
				_PrizeAppearanceAnimation[_hideClip.name].speed = 1;

				_PrizeAppearanceAnimation.Play(_hideClip.name);
			}
		}

		protected override void OnDisable()
		{
			// For example, if the hide clip was at 0.4 s when disabled, _animationTime becomes 0.4
			// and OnEnable replays the hide clip from 0.4 s at speed 1; otherwise it is set to 0
			// and nothing resumes.
			if(_PrizeAppearanceAnimation.isPlaying &&
				_PrizeAppearanceAnimation[_hideClip.name].time > 0)
			{
				_animationTime = _PrizeAppearanceAnimation[_hideClip.name].time;
			}
			else
			{
				_animationTime = 0;
			}
			base.OnDisable();
		}

	}
}
