/*
 * Passes each event name given to FireEvent on to the OnEventFired signal, so any number of
 * listeners can react to it.
 */
using Solvovel.App.Utils.DisposableManagement;
using strange.extensions.signal.impl;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class AnimationEventReceiver : MonoBehaviour
	{
		public Signal<string> OnEventFired = new Signal<string>();

		public void FireEvent(string eventName)
		{
			OnEventFired.Dispatch(eventName);
		}
	}
}
