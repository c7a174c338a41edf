/*
 * Handle to a Unity object load, with progress, a settable priority, a loaded flag and a
 * completion event.
 */
using System;
using UnityEngine;

namespace Game.Core
{
	public interface IResourceLoadRequest
	{
		float Progress { get; }
		int Priority { get; set; }
		bool IsLoaded { get; }
		UnityEngine.Object Resource { get; }
		event Action OnResourceLoaded;
	}
}
