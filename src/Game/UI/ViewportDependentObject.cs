/*
 * Base for target UI pieces. At Start it finds a PlayerTargetUIMetrics in its parents. Each
 * LateUpdate it shows or hides _elements to match TargetVisible, touching them only when
 * visibility flips.
 */
using UnityEngine;

namespace Game.UI
{
	public class ViewportDependentObject: MonoBehaviour
	{
		[SerializeField]
		protected GameObject[] _elements;

		protected PlayerTargetUIMetrics _playerTargetUIMetrics;
		/// <summary>
		/// Starts true, so the first frame without a visible target hides the elements.
		/// </summary>
		bool _elementsVisible = true;

		protected virtual void Start()
		{
			// LateUpdate dereferences this, so a PlayerTargetUIMetrics must exist on this object
			// or a parent.
			_playerTargetUIMetrics = GetComponentInParent<PlayerTargetUIMetrics>();
		}

		protected virtual void OnDestroy()
		{
			_playerTargetUIMetrics = null;
		}

		protected virtual void LateUpdate()
		{
			if (!_playerTargetUIMetrics.TargetVisible)
			{
				if (!_elementsVisible)
				{
					return;
				}
				SetActiveElements(false);
			}
			else
			{
				if (_elementsVisible)
				{
					return;
				}
				SetActiveElements(true);
			}
		}

		private void SetActiveElements(bool active)
		{
			for (int i = 0; i < _elements.Length; i++)
			{
				_elements[i].gameObject.SetActive(active);
			}
			_elementsVisible = active;
		}
	}
}
