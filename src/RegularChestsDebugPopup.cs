/*
 * Debug log of up to LogsCount lines held in _logs. AddLog fills unused lines in order. Once all
 * are used, it reuses the oldest line, moves it to the end of the list and makes it the last
 * sibling, so the newest line shows at the bottom. Clear empties every line and resets the
 * counter. AddLog expects _logs to hold LogsCount Text entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegularChestsDebugPopup : MonoBehaviour
{
  public Transform Content;

  private const int LogsCount = 20;
  private int _currentLogUsed;

  private const string LogLinePath = "UI/Popups/LogLine";
  private static string _prefabPath = "UI/Popups/RegularChestsDebugPopup";
  private readonly List<Text> _logs = new List<Text>(); 

  private void Clear()
  {
    foreach (Text log in _logs)
    {
      log.text = string.Empty;
    }
    _currentLogUsed = 0;
  }

  private void AddLog(string text)
  {
    Text log;
    if (_currentLogUsed != LogsCount)
    {
      // Before the buffer fills, lines are used in index order and the counter rises to LogsCount.
      log = _logs[_currentLogUsed++];
    }
    else
    {
      // Once full, the first entry is the oldest; it is moved to the end so the order stays oldest
      // first.
      log = _logs[0];
      _logs.RemoveAt(0);
      _logs.Add(log);
    }

    log.text = text;
    log.transform.SetAsLastSibling();
    log.gameObject.SetActive(true);
  }
}
