/*
 * Names, lists and prunes per-session log files named productName_timestamp.log in a folder.
 * Listing sorts the names as strings, which puts them oldest first as long as the timestamps have
 * the same number of digits, so the newest file is last.
 */
using System;
using System.IO;
using ZENRIVAN.Common.Extensions;
using UnityEngine;

namespace ZENRIVAN.Logs.DefaultImplementations
{
  public class LogFilesManager
  {
    private static readonly string LogFileNamePrefix = Application.productName;

    private const string LogFileNameFormat = "{0}_{1}.log";

    private static readonly string FileNamePattern = string.Format(LogFileNameFormat, LogFileNamePrefix, "*");

    public static TextFileTarget GetLogFilesTarget(string logsFolder, int oldSessionsCount = 2)
    {
      var fileName = string.Format(LogFileNameFormat, LogFileNamePrefix, DateTime.UtcNow.GetUnixTimeStamp());
      var target = new TextFileTarget(logsFolder, fileName);
      return target;
    }

    public static string GetLogFilePath(string logsFolder, int sessionOffset = 0)
    {
      var logFiles = GetLastLogFiles(logsFolder);
      // Offset 0 gives the newest file, and with 3 files offset 1 gives index 1. An offset of 3 or
      // more, or below 0, returns null.
      var index = logFiles.Length - sessionOffset - 1;
      if (index >= logFiles.Length || index < 0)
      {
        return null;
      }
      return logFiles[index];
    }

    public static void ClearLogFiles(string logFolder, int skipLastSessionsCount = 2)
    {
      var files = GetLastLogFiles(logFolder);

      var filesCount = files.Length;
      // The newest skipLastSessionsCount files are kept; for example, 5 files with 2 kept deletes
      // the first 3.
      var deleteCount = Math.Max(filesCount - skipLastSessionsCount, 0);

      for (var i = 0; i < filesCount; i++)
      {
        var fileName = files[i];
        if (i < deleteCount)
        {
          File.Delete(fileName);
        }
      }
    }

    private static string[] GetLastLogFiles(string folder)
    {
      var files = Directory.GetFiles(folder, FileNamePattern);
      Array.Sort(files);
      return files;
    }
  }
}
