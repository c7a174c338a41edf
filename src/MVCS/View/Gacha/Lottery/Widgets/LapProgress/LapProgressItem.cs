/*
 * Renders one lap reward with a progress slider, a position index, a reward view and a completed
 * look (completed marker, received tag, faded reward). The first SetData fills the view at once
 * and plays the start animation. Later calls animate the slider toward the new value in a
 * coroutine on the shared runner, at the speed from the timeline given through SetSettings, and
 * play the complete animation on reaching 1. Info clicks raise OnInfo with the reward of the
 * latest data.
 */
using System;
using System.Collections;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using GameUI.UI_3._0.CommonLinks;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Lottery.Widgets.LapProgress
{
	public class LapProgressItem : LinkNode, Solvovel.App.Components.IItemRenderer<LapProgressData>, IDisposable
	{
		private readonly int _startHash = Animator.StringToHash("start");
		private readonly int _completeHash = Animator.StringToHash("complete");

		/// <summary>
		/// Alpha of the reward block once progress reaches 1.
		/// </summary>
		private const float CompletedStateAlpha = 0.3f;

		public readonly Signal<ContentItemInfo> OnInfo = new Signal<ContentItemInfo>();

		/// <summary>
		/// Supplies the slider fill speed. It must be set through SetSettings before any animated
		/// update.
		/// </summary>
		private MonopolyAnimationTimeline _animationTimeline;
		/// <summary>
		/// Null until the first SetData, which is how SetData tells the first call from later ones.
		/// </summary>
		private LapProgressData _data;
		public Animator Animator
		{
			get
			{
				return GetComponent<Animator>(RootKey);
			}
		}

		private Slider Slider
		{
			get
			{
				return GetComponent<Slider>("#slider");
			}
		}

		private GameObject CompletedProgress
		{
			get
			{
				return GetGameObject("#completed");
			}
		}

		private GameObject CompletedTag
		{
			get
			{
				return GetGameObject("#reward-block#received-tag");
			}
		}

		public ContentItemInfoRenderer Reward
		{
			get
			{
				return RequireLinks<ContentItemInfoRenderer>("#reward-block#reward");
			}
		}

		private UnityEngine.CanvasGroup RewardAlpha
		{
			get
			{
				return GetComponent<CanvasGroup>("#reward-block");
			}
		}

		private TextLinks IndexState
		{
			get
			{
				return RequireLinks<TextLinks>("#index-state");
			}
		}

		public void SetSettings(MonopolyAnimationTimeline animationTimeline)
		{
			_animationTimeline = animationTimeline;
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Reads _data when the click happens, so it reports the reward of the most recent
			// SetData.
			Reward.InfoButton.onClick.MapListener(() => OnInfo.Dispatch(_data.Reward))
			 .DisposeWith(this);
		}

		public void SetData(LapProgressData data)
		{
			if (_data == null)
			{
				Init(data);
			}
			else
			{
				UpdateData(data);
			}
		}

		public void Dispose()
		{
			this.DisposeBy();
		}

		private void Init(LapProgressData data)
		{
			_data = data;
			Reward.SetData(data.Reward);
			Slider.value = data.NormalizedProgress;
			IndexState.Value.TrySetText(data.Position.ToString());

			// The completed look is applied only at 1 or above. Below that the completed objects
			// and the alpha are left as they are.
			if (data.NormalizedProgress >= 1)
			{
                CompletedProgress.TrySetActive(data.NormalizedProgress >= 1);
                CompletedTag.TrySetActive(data.NormalizedProgress >= 1);
				RewardAlpha.alpha = data.NormalizedProgress >= 1
				    ? CompletedStateAlpha
				    : 1;
			}

			Animator.Play(_startHash);
		}

		private void UpdateData(LapProgressData data)
		{
			_data = data;
			Reward.TrySetVisible(true);
			Reward.SetData(data.Reward);

			// Animates only from a slider below 1 toward a positive target. Otherwise, for example
			// a reset to 0 or an already full slider, the value and completed look are set at once
			// with no animation.
			if (Slider.value < 1 && data.NormalizedProgress > 0)
			{
				// Runs on the application's coroutine runner rather than on this component.
				ApplicationContext.CoroutineRunner.Start(AnimProgress(data));
			}
			else
			{
				Slider.value = data.NormalizedProgress;
                CompletedProgress.TrySetActive(data.NormalizedProgress >= 1);
                CompletedTag.TrySetActive(data.NormalizedProgress >= 1);
				RewardAlpha.alpha = data.NormalizedProgress >= 1
					? CompletedStateAlpha
					: 1;
			}
		}

		IEnumerator AnimProgress(LapProgressData data)
		{
			var wait = new WaitForEndOfFrame();
			var sliderValue = Slider.value;
			// Each frame raises the slider by LapProgressIncreaseSpeed × deltaTime until it passes
			// the target or 1. For example, speed 0.5 at 60 fps adds about 0.0083 per frame, so
			// going from 0.2 to 0.7 takes about 60 frames.
			while(sliderValue <= data.NormalizedProgress && sliderValue <= 1)
			{
				yield return wait;
				var increment = _animationTimeline.LapProgressIncreaseSpeed * Time.deltaTime;
				sliderValue += increment;
				Slider.value = sliderValue;
			}
			
			// Snaps to the exact target, removing any overshoot from the last step.
			Slider.value = data.NormalizedProgress;
			
			// The complete animation plays only when this update ends at 1 or more.
			if(data.NormalizedProgress >= 1f)
			{
                Animator.Play(_completeHash);
                CompletedProgress.TrySetActive(data.NormalizedProgress >= 1);
                CompletedTag.TrySetActive(data.NormalizedProgress >= 1);
				RewardAlpha.alpha = data.NormalizedProgress >= 1
					? CompletedStateAlpha
					: 1;
			}
		}

		/// <summary>
		/// Shows the reward and hides the position index. The slider and completed objects are left
		/// as they are.
		/// </summary>
		public void SetDefaultState()
		{
			Reward.TrySetVisible(true);
			IndexState.SetVisible(false);

		}
	}
}
