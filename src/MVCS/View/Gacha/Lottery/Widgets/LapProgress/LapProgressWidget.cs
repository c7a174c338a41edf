/*
 * Switches between an in-progress list of lap items and a finished view that shows the lap count,
 * and forwards info clicks from every item to one OnInfo signal. The coroutine SetData can first
 * show every lap as full (shouldUpgrade), wait a timeline delay, and then show the real state. The
 * plain SetData shows the real state at once. SetLapSettings must run before the coroutine, which
 * reads its wait times from the stored timeline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha.Reward;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery.Widgets.LapProgress
{
	public class LapProgressWidget : LinkNode, IDisposable
	{
		public readonly Signal<ContentItemInfo> OnInfo = new Signal<ContentItemInfo>();
	
		private MonopolyAnimationTimeline _timeline;

		public LapProgressDataGroup ProgressState
		{
			get
			{
				return RequireLinks<LapProgressDataGroup>("#inProgressState");
			}
		}

		public LapProgressFinished FinishedState
		{
			get
			{
				return RequireLinks<LapProgressFinished>("#finishedState");
			}
		}

		public void SetLapSettings (MonopolyAnimationTimeline timeline)
		{
			_timeline = timeline;
			// The finished view's item is not part of the group, so it gets the timeline
			// separately.
			ProgressState.SetupItem(item => item.SetSettings(timeline));
			FinishedState.Item.SetSettings(timeline);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			
			// The first setup forwards each group item's info clicks. The second ties each item's
			// disposal to this widget.
			ProgressState.SetupItem(item =>
			{
				item.OnInfo.MapListener(OnInfo.Dispatch).DisposeWith(this);
			});
			ProgressState.SetupItem(item =>
			{
				item.DisposeWith(this);
			});

			// The finished item is disposed with this widget, and its info clicks are forwarded
			// like those of the group's items.
			FinishedState.Item.DisposeWith(this);
			FinishedState.Item.OnInfo.MapListener(OnInfo.Dispatch).DisposeWith(this);
		}

		public IEnumerator SetData(int modelCurrentLap, IList<LapProgressData> lapProgress, bool shouldUpgrade)
		{
			// In progress while the model lap is below the entry count. For example, lap 2 with 3
			// entries stays in the list view, while lap 3 shows the finished view.
			var isInProgress = lapProgress.Count > modelCurrentLap;
			if(shouldUpgrade)
			{
				// Copies of every entry are set to full progress for the preview. The unchanged
				// list is shown afterwards as the real state.
				IList<LapProgressData> overrideProgress = new List<LapProgressData>();
				foreach (LapProgressData it in lapProgress)
				{
					LapProgressData overrideData = it.Clone();
					overrideData.NormalizedProgress = 1;
					overrideProgress.Add(overrideData);
				}
				
				// When the lap equals the count, the list is shown full first, then replaced after
				// the wait by the finished view, since isInProgress is false.
				if(modelCurrentLap == lapProgress.Count)
				{
					ProgressState.ActivateState(true, overrideProgress);
					yield return new WaitForSeconds(_timeline.LapProgressLastLapWaitTime);
					ProgressState.ActivateState(isInProgress, lapProgress);
					FinishedState.ActivateState(!isInProgress, new RSG.Tuple<int, LapProgressData>(modelCurrentLap, lapProgress[0]));
				}
				else if(modelCurrentLap > lapProgress.Count)
				{
					// Past the list, the finished view first shows the previous lap number at full
					// progress, then the current one. For example, lap 5 with 3 entries shows 4,
					// then 5.
					FinishedState.ActivateState(true, new RSG.Tuple<int, LapProgressData>(modelCurrentLap - 1, overrideProgress[0]));
					yield return new WaitForSeconds(_timeline.LapProgressLastLapWaitTime);
					ProgressState.ActivateState(isInProgress, lapProgress);
					FinishedState.ActivateState(!isInProgress, new RSG.Tuple<int, LapProgressData>(modelCurrentLap, lapProgress[0]));
				}
				else if(modelCurrentLap < lapProgress.Count)
				{
					// Still within the list, there is no full preview: the real state is shown
					// first and the wait comes after.
					ProgressState.ActivateState(isInProgress, lapProgress);
					FinishedState.ActivateState(!isInProgress, new RSG.Tuple<int, LapProgressData>(modelCurrentLap, lapProgress[0]));
					yield return new WaitForSeconds(_timeline.LapProgressLastLapWaitTime);
				}
			}
			else
			{
                // Without an upgrade, the real state is shown at once, followed by the
                // LapProgressWaitTime delay.
                ProgressState.ActivateState(isInProgress, lapProgress);
				FinishedState.ActivateState(!isInProgress, new RSG.Tuple<int, LapProgressData>(modelCurrentLap, lapProgress[0]));
				yield return new WaitForSeconds(_timeline.LapProgressWaitTime);
			}
		}

        public void SetData(int modelCurrentLap, IList<LapProgressData> lapProgress)
        {
            var isInProgress = lapProgress.Count > modelCurrentLap;
            ProgressState.ActivateState(isInProgress, lapProgress);
            // Both overloads read lapProgress[0] in every branch, so the list must hold at least
            // one entry.
            FinishedState.ActivateState(!isInProgress, new RSG.Tuple<int, LapProgressData>(modelCurrentLap, lapProgress[0]));
        }

		public void Dispose()
		{
			this.DisposeBy();
		}
	}
}
