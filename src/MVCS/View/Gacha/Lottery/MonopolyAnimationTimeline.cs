/*
 * An editable asset that holds the timings for the monopoly screen's animations, exposed as
 * read-only properties. MonopolyAnimationController turns the start and reset values into
 * WaitForSeconds, so those are seconds, and it caches all of them in Awake except
 * MonopolyResetCardLapProgressWait, which it reads on every reset. The lap slider speed and wait
 * times, the item upgrade duration and the position widget values are not read by that controller.
 */
namespace MVCS.View.Gacha.Lottery
{
	using UnityEngine;

	public class MonopolyAnimationTimeline : ScriptableObject
	{
		[SerializeField]
		private float _monopolyStart_InitialWait = 0.5f;

		[SerializeField]
		private float _monopolyStart_ShowLapRewards = 0.2f;

		/// <summary>
		/// This delay is used both after the start cell and after each card, so total startup time
		/// grows linearly with the card count.
		/// </summary>
		[SerializeField]
		private float _monopolyStart_CardShowChain = 0.2f;

		[SerializeField]
		private float _monopolyReset_CardStartResetChain = 0.2f;

		/// <summary>
		/// Gap between cards in EndReset; with 8 cards and 0.05 the cards finish after 0.4 seconds.
		/// </summary>
		[SerializeField]
		private float _monopolyReset_CardEndResetChain = 0.05f;

		/// <summary>
		/// Pause after each lap reward item in ShowLapProgress; four progress items take 4 × 0.05 =
		/// 0.2 seconds.
		/// </summary>
		[SerializeField]
		private float _monopolyStart_LapProgressChain = 0.05f;

		[Header("Lap progress slider")]
		[SerializeField]
		private float _lapProgressIncreaseSpeed = 0.3f;

		[SerializeField]
		private float _lapProgressWaitTime = 0.5f;

		[SerializeField]
		private float _lapProgressLastLapWaitTime = 1f;

		/// <summary>
		/// Extra pause in EndReset between the lap container's start animation and the lap item
		/// reveal.
		/// </summary>
		[SerializeField]
		private float _monopolyResetCardLapProgressWait = 1f;

		[Header("Item upgrade")]
		[SerializeField]
		private float _itemUpgradeDuration = 0.1f;

		[Header("Position widget")]
		[SerializeField]
		private float _positionWidgetMoveSpeed = 10f;

		[SerializeField]
		private float _positionWidgetMoveDelay = 0.2f;

		public float MonopolyStartShowLapRewards
		{
			get
			{
				return _monopolyStart_ShowLapRewards;
			}
		}

		public float MonopolyStartCardShowChain
		{
			get
			{
				return _monopolyStart_CardShowChain;
			}
		}

		public float MonopolyStartLapProgressChain
		{
			get
			{
				return _monopolyStart_LapProgressChain;
			}
		}

		public float MonopolyResetCardStartResetChain
		{
			get
			{
				return _monopolyReset_CardStartResetChain;
			}
		}

		public float MonopolyResetCardEndResetChain
		{
			get
			{
				return _monopolyReset_CardEndResetChain;
			}
		}

		public float InitialWait
		{
			get
			{
				return _monopolyStart_InitialWait;
			}
		}

		public float LapProgressIncreaseSpeed
		{
			get
			{
				return _lapProgressIncreaseSpeed;
			}
		}

		public float ItemUpgradeDuration
		{
			get
			{
				return _itemUpgradeDuration;
			}
		}

		public float PositionWidgetMoveSpeed
		{
			get
			{
				return _positionWidgetMoveSpeed;
			}
		}

		public float PositionWidgetMoveDelay
		{
			get
			{
				return _positionWidgetMoveDelay;
			}
		}

		public float LapProgressWaitTime
		{
			get
			{
				return _lapProgressWaitTime;
			}
		}

		public float LapProgressLastLapWaitTime
		{
			get
			{
				return _lapProgressLastLapWaitTime;
			}
		}

		public float MonopolyResetCardLapProgressWait
		{
			get { return _monopolyResetCardLapProgressWait; }
		}
	}
}
