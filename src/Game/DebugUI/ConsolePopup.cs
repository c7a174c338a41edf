/*
 * A debug console that shows up to 200 pooled log lines, filtered by level through four
 * checkboxes, with an optional semi-transparent "ghost" mode. Awake reads saved settings and then
 * hides the popup. SetCanvas must be called before AddLog, because it creates the line pool.
 * OnDestroy writes the checkbox and ghost settings back to PlayerPrefs, so they carry over to the
 * next session.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using ZENRIVAN.Logs.Infrastructure;
using ZENRIVAN.Logs.Implementations;

namespace Game.DebugUI
{
	public class ConsolePopup : MonoBehaviour
	{
		public Transform Content;
		[SerializeField] private CanvasGroup _canvasGroup;
		[SerializeField] private DebugCheckBox _debugLogsEnabled;
		[SerializeField] private DebugCheckBox _warningLogsEnabled;
		[SerializeField] private DebugCheckBox _errorLogsEnabled;
		[SerializeField] private DebugCheckBox _showOnErrorEnabled;

		private List<Text> _captions = new List<Text>();
		private const int maxMessageLength = 200;
		private const int logsCount = 200;
		private int _currentLogUsed;


		private const string DefaultPopupPath = "UI/Popups/ConsolePopup";
		private const string LogLinePath = "UI/Popups/LogLine";
		protected GameObject _emptyPopupCanvasInstance;
		private const string ConsolePrefs = "ConsolePrefs";

		private static readonly Dictionary<LogLevel, Color> logTypeColors = new Dictionary<LogLevel, Color>
		{
			{ LogLevel.Error, Color.red },
			{ LogLevel.Debug, Color.white },
			{ LogLevel.Warning, Color.yellow }
		};

		private void Awake()
		{
			Init();
			Hide();
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Puts the console first under the given canvas, so siblings added later draw over it.
		/// Creates the 200 hidden LogLine instances that AddLog reuses.
		/// </summary>
		public void SetCanvas(Canvas canvas)
		{
			transform.SetParent(canvas.transform, false);
			transform.SetAsFirstSibling();

			for (int i = 0; i < logsCount; i++)
			{
				Text newLog = (Instantiate(Resources.Load(LogLinePath)) as GameObject).GetComponent<Text>();
				newLog.text = string.Empty;
				_captions.Add(newLog);
				newLog.rectTransform.SetParent(Content, false);
				newLog.rectTransform.localScale = Vector3.one;
				newLog.gameObject.SetActive(false);
			}
		}

		public void Send()
		{
			LogsSender.SendLogFile();
		}

		public void SendPrev()
		{
			LogsSender.SendLogFile(1);
		}

		public void Clear()
		{
			foreach (var log in _captions)
			{
				log.gameObject.SetActive(false);
			}
			// Only hides the lines and resets the counter; the pool keeps its current order and is
			// filled again from index 0.
			_currentLogUsed = 0;
		}

		public void AddLog(string message, string stackTrace, LogLevel type)
		{
			// Any level other than Debug or Warning counts as an error. With show-on-error ticked,
			// an error reopens the console even if its own filter then drops the message.
			if (type != LogLevel.Debug && type != LogLevel.Warning && _showOnErrorEnabled.State)
			{
				gameObject.SetActive(true);
			}

			// A message is kept only if the checkbox for its level is ticked; otherwise it is
			// dropped before it touches the pool.
			if (!(_debugLogsEnabled.State && type == LogLevel.Debug)
				&& !(_warningLogsEnabled.State && type == LogLevel.Warning)
				&& !(_errorLogsEnabled.State && type != LogLevel.Debug && type != LogLevel.Warning))
			{
				return;
			}

			Text text = null;
			// Ring reuse: after all 200 lines are used, the oldest line is moved to the end of the
			// list and rewritten.
			if (_currentLogUsed != logsCount)
			{
				text = _captions[_currentLogUsed++];
			}
			else
			{
				text = _captions[0];
				_captions.RemoveAt(0);
				_captions.Add(text);
			}

			// A 250-character message keeps its first 200 characters followed by the shrink
			// notice.
			if (message.Length > maxMessageLength)
			{
				text.text = message.Substring(0, maxMessageLength) + "||Shrinked see log file for full";
			}
			else
			{
				text.text = message;
			}
			// Only errors get their stack trace appended.
			if (type != LogLevel.Debug && type != LogLevel.Warning)
			{
				text.text += stackTrace;
			}
			text.color = logTypeColors[type];
			text.transform.SetAsLastSibling();
			text.gameObject.SetActive(true);
		}

		public void SetGhostConsole(bool isGhost)
		{
			// Ghost mode lets clicks pass through the console and drops its opacity to 0.4. Full
			// interaction restores opacity 1.
			_canvasGroup.interactable = !isGhost;
			_canvasGroup.blocksRaycasts = !isGhost;
			if (_canvasGroup.interactable)
			{
				_canvasGroup.alpha = 1f;
			}
			else
			{
				_canvasGroup.alpha = 0.4f;
			}
		}

		public void SetGhost()
		{
			SetGhostConsole(true);
		}

		/// <summary>
		/// PlayerPrefs.GetInt returns 0 for a missing key, so on first run every checkbox starts
		/// unticked and the console starts in ghost mode.
		/// </summary>
		public void Init()
		{
			_debugLogsEnabled.State = (PlayerPrefs.GetInt("ConsolePrefsDebugLogsEnabled") == 1) ? true : false;
			_warningLogsEnabled.State = (PlayerPrefs.GetInt("ConsolePrefsWarningLogsEnabled") == 1) ? true : false;
			_errorLogsEnabled.State = (PlayerPrefs.GetInt("ConsolePrefsErrorLogsEnabled") == 1) ? true : false;
			_showOnErrorEnabled.State = (PlayerPrefs.GetInt("ConsolePrefsShowOnErrorEnabled") == 1) ? true : false;
			if (PlayerPrefs.GetInt("ConsolePrefsIsInteractibleEnabled") != 1)
			{
				SetGhostConsole(true);
			}
			else
			{
				SetGhostConsole(false);
			}
		}

		protected void OnDestroy()
		{
			PlayerPrefs.SetInt("ConsolePrefsDebugLogsEnabled", _debugLogsEnabled.State ? 1 : 0);
			PlayerPrefs.SetInt("ConsolePrefsWarningLogsEnabled", _warningLogsEnabled.State ? 1 : 0);
			PlayerPrefs.SetInt("ConsolePrefsErrorLogsEnabled", _errorLogsEnabled.State ? 1 : 0);
			PlayerPrefs.SetInt("ConsolePrefsShowOnErrorEnabled", _showOnErrorEnabled.State ? 1 : 0);
			PlayerPrefs.SetInt("ConsolePrefsIsInteractibleEnabled", _canvasGroup.interactable ? 1 : 0);
			PlayerPrefs.Save();
		}

	}
}
