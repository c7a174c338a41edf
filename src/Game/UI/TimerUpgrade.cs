using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	/// <summary>
	/// A battle HUD countdown in whole seconds (rounded up, so the text reaches 0 when the time
	/// runs out), shown in its label; Hide and SetTextAndStopCountdown stop it.
	/// </summary>
	public class TimerUpgrade : MonoBehaviour
	{
		[SerializeField]
		private Text _label;

		private float _endTime;
		private bool _running;
		private int _shownSeconds = -1;

		private Text Label
		{
			get
			{
				if (_label == null)
					_label = GetComponent<Text>();
				return _label;
			}
		}

		/// <summary>
		/// A non-positive duration shows nothing.
		/// </summary>
		public void Show(float seconds)
		{
			if (seconds <= 0f)
				return;
			_endTime = Time.time + seconds;
			_running = true;
			_shownSeconds = -1;
			UpdateText();
		}

		public void Hide()
		{
			SetTextAndStopCountdown(string.Empty);
		}

		public void SetTextAndStopCountdown(string value)
		{
			_running = false;
			_shownSeconds = -1;
			if (Label != null)
				Label.text = value;
		}

		private void Update()
		{
			if (_running)
				UpdateText();
		}

		private void UpdateText()
		{
			float left = _endTime - Time.time;
			if (left <= 0f)
			{
				left = 0f;
				_running = false;
			}
			int seconds = Mathf.CeilToInt(left);
			if (seconds == _shownSeconds)
				return;
			_shownSeconds = seconds;
			if (Label != null)
				Label.text = seconds.ToString();
		}
	}
}
