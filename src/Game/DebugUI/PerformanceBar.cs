/*
 * Refreshes a debug text with quality, shadow level, frame rate and memory figures. Update counts
 * down in unscaled time and, every _updatePeriod seconds, rebuilds the string from
 * _formattingPattern.
 */
using Game.Core;
using Game.Diagnostics;
using Game.LOD;
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
	public class PerformanceBar : MonoBehaviour
	{
		[SerializeField]
		private float _updatePeriod;

		[SerializeField]
		private string _formattingPattern;

		[SerializeField]
		private Text _text;

		[SerializeField]
		private bool _withEOL;

		private float _timeLeftToUpdate;

		public void Show()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		public void SetCanvas(Canvas canvas)
		{
			// Passing false keeps the bar's local layout instead of its world position; last
			// sibling draws above the canvas's other children.
			base.transform.SetParent(canvas.transform, false);
			base.transform.SetAsLastSibling();
		}

		private void Update()
		{
			_timeLeftToUpdate -= Time.unscaledDeltaTime;
			if (_timeLeftToUpdate < 0f)
			{
				_timeLeftToUpdate = _updatePeriod;
				// A smoothed delta of 0.02 s gives 50 fps; a zero delta yields 0.
				float fps = ((0f < Time.smoothDeltaTime) ? (1f / Time.smoothDeltaTime) : 0f);
				// Arguments: {0} quality name, {1} shadow level, {2} fps, {3} used and {4} free
				// memory, each divided by 1024.
				string text = string.Format(_formattingPattern, (ApplicationContext.QualityService != null) ? ApplicationContext.QualityService.GetCurrentMasterQuality().Name : "Unavailable", (ApplicationContext.QualityService != null) ? (object)ApplicationContext.QualityService.GetQualityProperties<ShadowsProperties>().Level : "Unavailable", fps, NativeUtils.GetUsedMemory() / 1024, NativeUtils.GetFreeMemory() / 1024);
				if (_withEOL)
				{
					text = text.Replace("%", "\n");
				}
				_text.text = text;
			}
		}
	}
}
