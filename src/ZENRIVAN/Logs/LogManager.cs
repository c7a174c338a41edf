/*
 * Provides a static logging front end over a single Logger instance. Initialize must run before
 * any entry passes the filters, because Log writes to the Logger that Initialize creates and
 * Initialize also hooks Unity's threaded log callback. Each public overload fills in the arguments
 * of the internal Log. That method filters on the global Disabled flag and severity, builds the
 * message text, applies the optional LogMessageFormatter, optionally captures a stack trace and
 * passes a LogInfo to the Logger. DisposeLogger unhooks the callback and drops the Logger, so a
 * later Initialize starts afresh.
 */
using System;
using System.Diagnostics;
using ZENRIVAN.Logs;
using ZENRIVAN.Logs.DefaultImplementations;
using ZENRIVAN.Logs.Infrastructure;
using ZENRIVAN.Logs.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class LogMessageFormatters
{
    /// <summary>
    /// Prefixes the message with DateTime.Now in the current culture's default format, giving
    /// "[time] text".
    /// </summary>
    public static LogManager.FormatLogMessage TimeLogMessageFormatter = (message) => string.Format("[{0}] {1}",
        DateTime.Now, message);

    /// <summary>
    /// Adds the frame count and seconds since startup cached by UnityTimeSingletoneBehavior, giving
    /// "[time][frame] (seconds) text". Those two values are only as current as that behaviour's
    /// last Update.
    /// </summary>
    public static LogManager.FormatLogMessage UnityTimeLogMessageFormatter =
        (message) =>
            string.Format("[{0}][{1}] ({2}) {3}", DateTime.Now, UnityTimeSingletoneBehavior.FrameCount,
                UnityTimeSingletoneBehavior.RealTimeSinceStartup, message);
}

namespace ZENRIVAN.Logs
{
    public class LogManager
    {
        /// <summary>
        /// These are the conditional-compilation symbols named by the Conditional attributes here
        /// and in TaggedLogManager. If a symbol is not defined, calls to that level's overloads are
        /// removed entirely at compile time.
        /// </summary>
        internal const string LOGS_DEBUG = "LOGS_DEBUG";
        internal const string LOGS_INFO = "LOGS_INFO";
        internal const string LOGS_WARNING = "LOGS_WARNING";
        internal const string LOGS_ERROR = "LOGS_ERROR";

        /// <summary>
        /// This is the global threshold, and TaggedLogManager instances read it as their starting
        /// and minimum severity. It defaults to Debug, so no level is filtered out until it is
        /// raised.
        /// </summary>
        private static LogLevel _logsSeverity = LogLevel.Debug;

        /// <summary>
        /// Guards DisposeLogger's check and dispose, so two concurrent calls cannot both dispose
        /// the same Logger.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// The first Initialize creates this and DisposeLogger clears it. The private setter means
        /// only this class can replace it.
        /// </summary>
        public static Logger Logger { get; private set; }

        public static bool Disabled { get; set; }

        public static LogLevel LogsSeverity
        {
            get { return _logsSeverity; }

            set { _logsSeverity = value; }
        }

        /// <summary>
        ///     Оповещает об окончании запуска системы логгирования
        /// </summary>
        public static LoadingNotifier LoggerLoadingNotifier
        {
            get { return Logger.LoadingNotifier; }
        }

        /// <summary>
        /// An optional step applied to every message that is not an exception. When it is null,
        /// messages are left unchanged.
        /// </summary>
        public static FormatLogMessage LogMessageFormatter { get; set; }

        public static void Initialize(int flushAtAge = 60000, int flushAtCount = 30, int flushAtStrSize = 512000,
            FormatLogMessage logMessageFormatter = null)
        {
            // The formatter is replaced on every call, so calling Initialize again without one
            // clears any formatter set earlier.
            LogMessageFormatter = logMessageFormatter;

            // Only the first call, or the first after DisposeLogger, creates a Logger and
            // subscribes the exception callback. Repeated calls therefore do not attach duplicate
            // handlers.
            if (Logger == null)
            {
                Logger = new Logger(flushAtAge, flushAtCount, flushAtStrSize);
                InitializeUnityExceptionHandler();
            }
            else
            {
                // Later calls only update the flush thresholds on the existing Logger.
                Logger.FlushAtAge = flushAtAge;
                Logger.FlushAtCount = flushAtCount;
                Logger.FlushAtStrSize = flushAtStrSize;
            }
        }

        #region Debug

        [Conditional(LOGS_DEBUG)]
        public static void Debug(string message)
        {
            Log(LogLevel.Debug, message);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(string format, params object[] @params)
        {
            Log(LogLevel.Debug, format: format, @params: @params);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(uint tagsMask, string message)
        {
            Log(LogLevel.Debug, message, tagsMask);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Debug, tagsMask: tagsMask, format: format, @params: @params);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(string message, bool addStackTrace)
        {
            Log(LogLevel.Debug, message, addStackTrace: addStackTrace);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Debug, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Debug, message, tagsMask, addStackTrace);
        }

        [Conditional(LOGS_DEBUG)]
        public static void Debug(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Debug, tagsMask: tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        #endregion

        #region Info

        [Conditional(LOGS_INFO)]
        public static void Info(string message)
        {
            Log(LogLevel.Info, message);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(string format, params object[] @params)
        {
            Log(LogLevel.Info, format: format, @params: @params);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(uint tagsMask, string message)
        {
            Log(LogLevel.Info, message, tagsMask);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Info, tagsMask: tagsMask, format: format, @params: @params);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(string message, bool addStackTrace)
        {
            Log(LogLevel.Info, message, addStackTrace: addStackTrace);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Info, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Info, message, tagsMask, addStackTrace);
        }

        [Conditional(LOGS_INFO)]
        public static void Info(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Info, tagsMask: tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        #endregion

        #region Warning

        [Conditional(LOGS_WARNING)]
        public static void Warning(string message)
        {
            Log(LogLevel.Warning, message);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(string format, params object[] @params)
        {
            Log(LogLevel.Warning, format: format, @params: @params);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(uint tagsMask, string message)
        {
            Log(LogLevel.Warning, message, tagsMask);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Warning, tagsMask: tagsMask, format: format, @params: @params);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(string message, bool addStackTrace)
        {
            Log(LogLevel.Warning, message, addStackTrace: addStackTrace);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Warning, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Warning, message, tagsMask, addStackTrace);
        }

        [Conditional(LOGS_WARNING)]
        public static void Warning(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Warning, tagsMask: tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        #endregion

        #region Error

        [Conditional(LOGS_ERROR)]
        public static void Error(string message)
        {
            Log(LogLevel.Error, message);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(string format, params object[] @params)
        {
            Log(LogLevel.Error, format: format, @params: @params);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(uint tagsMask, string message)
        {
            Log(LogLevel.Error, message, tagsMask);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Error, tagsMask: tagsMask, format: format, @params: @params);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(string message, bool addStackTrace)
        {
            Log(LogLevel.Error, message, addStackTrace: addStackTrace);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Error, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Error, message, tagsMask, addStackTrace);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Error, tagsMask: tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(Exception exception)
        {
            Log(LogLevel.Error, exception: exception);
        }

        [Conditional(LOGS_ERROR)]
        public static void Error(uint tagsMask, Exception exception)
        {
            Log(LogLevel.Error, tagsMask: tagsMask, exception: exception);
        }

        #endregion

        /// <summary>
        /// Forwards to the Logger, which Initialize must already have created.
        /// </summary>
        public static void Flush()
        {
            Logger.Flush();
        }

        /// <summary>
        /// This is the common path for every public overload here and for TaggedLogManager.
        /// </summary>
        internal static void Log(LogLevel logLevel, string message = null, uint tagsMask = 0,
            bool addStackTrace = false,
            Exception exception = null,
            string format = null, object[] @params = null)
        {
            // The check runs before any string work, so filtered entries cost no formatting or
            // stack capture.
            if (Disabled || logLevel < LogsSeverity) return;

            // Exception entries skip format, LogMessageFormatter and stack capture, and any
            // message and tags go to LogInfo unchanged.
            if (exception != null) Logger.Log(new LogInfo(exception, message, tagsMask));
            else
            {
                // A non-empty format takes priority over message: Debug("{0} of {1}", 3, 5) logs
                // "3 of 5". With a null or empty format, the plain message is used as it is.
                message = String.IsNullOrEmpty(format) ? message : String.Format(format, @params);

                if (LogMessageFormatter != null)
                {
                    message = LogMessageFormatter(message);
                }

                // Skipping two frames drops this method and the overload that called it, so for
                // the static overloads the trace begins in the caller's code. The true argument
                // asks for file and line information where debug symbols allow it.
                var stackTrace = addStackTrace ? new StackTrace(2, true).ToString() : null;
                Logger.Log(new LogInfo(logLevel, message, tagsMask, stackTrace));
            }
        }

        private static void InitializeUnityExceptionHandler()
        {
            // The threaded variant is raised for log messages from any thread, not only the main
            // thread.
            Application.logMessageReceivedThreaded += ExceptionUnityLogCallback;
        }

        private static void ExceptionUnityLogCallback(string message, string stackTrace, LogType type)
        {
            // Only Unity exceptions are forwarded, logged as Error with no tags. UnityLogTarget
            // writes entries back with the Log, Warning or Error types, so they never re-enter
            // here.
            if (type == LogType.Exception)
                Logger.Log(new LogInfo(LogLevel.Error, message, 0, stackTrace));
        }

        public static void DisposeLogger()
        {
            // The handler is unsubscribed before the lock is taken, and even when no Logger
            // exists. Removing a handler that is not attached does nothing.
            Application.logMessageReceivedThreaded -= ExceptionUnityLogCallback;
            lock (_lock)
            {
                if (Logger == null) return;

                // Logger is set to null here, so a later Initialize creates a new instance and
                // re-attaches the exception hook.
                Logger.Dispose();
                Logger = null;
            }
        }

        /// <summary>
        /// Receives the fully built message text and returns the text that is actually stored.
        /// </summary>
        public delegate string FormatLogMessage(string logMessage);
    }

}
