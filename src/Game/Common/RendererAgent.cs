/*
 * Tracks whether this object's renderer is seen by a camera through Unity's visibility callbacks,
 * and raises visibilityChangedEvent on changes.
 */
using System;
using UnityEngine;

namespace Game.Common
{
	public class RendererAgent : MonoBehaviour
	{
		public event Action<bool> visibilityChangedEvent;

		private bool _isVisible;

		/// <summary>
		/// Clears the flag without raising the event.
		/// </summary>
		protected virtual void OnDisable()
		{
			_isVisible = false;
		}

		public bool isVisible { get { return _isVisible; } }

		protected virtual void OnBecameVisible()
		{
			if (!_isVisible)
			{
				_isVisible = true;
				if (visibilityChangedEvent != null)
					visibilityChangedEvent(true);
			}
		}

		/// <summary>
		/// Raises the event even if the object was already invisible.
		/// </summary>
		protected virtual void OnBecameInvisible()
		{
			_isVisible = false;
			if (visibilityChangedEvent != null)
				visibilityChangedEvent(false);
		}
	}
}
