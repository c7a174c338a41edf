/*
 * Wraps the static LogManager with a fixed tag mask and its own on/off switch and severity
 * threshold. Every public overload ORs any per-call tag mask with the instance mask and passes the
 * entry to the private Log. That method drops the entry when this instance is disabled or the
 * level is below its own threshold, then hands it to LogManager.Log, which checks the global
 * switches again. The instance settings start as copies of the global Disabled and LogsSeverity
 * values taken at construction. When assigned, they can never be made looser than the global
 * values in force at that moment.
 */
using System;
using System.Diagnostics;
using ZENRIVAN.Logs.Infrastructure;

namespace ZENRIVAN.Logs.DefaultImplementations
{
    public class TaggedLogManager
    {
        /// <summary>
        /// These tags are added to every entry. Per-call masks are combined with this one by
        /// bitwise OR, so a call can add tags but never remove them. For example, an instance mask
        /// of 0x4 and a call mask of 0x1 give 0x5.
        /// </summary>
        private readonly uint _tagsMask;

        /// <summary>
        /// This is copied from the global flag when the instance is created. Later changes to
        /// LogManager.Disabled do not update it, but LogManager.Log still checks the global flag
        /// for every entry.
        /// </summary>
        private bool _disabled = LogManager.Disabled;

        /// <summary>
        /// This is likewise a snapshot of the global severity taken at construction and is not kept
        /// in sync afterwards.
        /// </summary>
        private LogLevel _logsSeverity = LogManager.LogsSeverity;

        public TaggedLogManager(uint tagsMask)
        {
            _tagsMask = tagsMask;
        }

        public bool Disabled
        {
            get { return _disabled; }

            // An instance can disable itself freely. While the global flag is true, any assignment
            // leaves this flag true, so an instance cannot be re-enabled while global logging is
            // disabled.
            set { _disabled = value || LogManager.Disabled; }
        }

        public LogLevel LogsSeverity
        {
            get { return _logsSeverity; }

            // Math.Max keeps whichever integer value is larger, so the instance threshold is never
            // set below the global one in force at that moment. For example, with the global
            // severity at Warning, assigning Debug stores Warning.
            set { _logsSeverity = (LogLevel) Math.Max((int) value, (int) LogManager.LogsSeverity); }
        }

        #region Debug

        /// <summary>
        /// Because of the Conditional attribute, calls to this overload are removed at compile time
        /// unless LOGS_DEBUG is defined where the call is compiled. The Info, Warning and Error
        /// overloads work the same way with their own symbols.
        /// </summary>
        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(string message)
        {
            Log(LogLevel.Debug, message, _tagsMask);
        }

        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(string format, params object[] @params)
        {
            // The named arguments leave message null, so LogManager.Log builds the text from
            // format and params instead.
            Log(LogLevel.Debug, tagsMask: _tagsMask, format: format, @params: @params);
        }

        public void Debug(uint tagsMask, string message)
        {
            Log(LogLevel.Debug, message, tagsMask | _tagsMask);
        }

        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Debug, tagsMask: tagsMask | _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(string message, bool addStackTrace)
        {
            Log(LogLevel.Debug, message, _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Debug, addStackTrace: addStackTrace, tagsMask: _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Debug, message, tagsMask | _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_DEBUG)]
        public void Debug(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Debug, tagsMask: tagsMask | _tagsMask, addStackTrace: addStackTrace, format: format,
                @params: @params);
        }

        #endregion

        #region Info

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(string message)
        {
            Log(LogLevel.Info, message, _tagsMask);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(string format, params object[] @params)
        {
            Log(LogLevel.Info, tagsMask: _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(uint tagsMask, string message)
        {
            Log(LogLevel.Info, message, tagsMask | _tagsMask);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Info, tagsMask: tagsMask | _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(string message, bool addStackTrace)
        {
            Log(LogLevel.Info, message, _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Info, tagsMask: _tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Info, message, tagsMask | _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_INFO)]
        public void Info(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Info, tagsMask: tagsMask | _tagsMask, addStackTrace: addStackTrace, format: format,
                @params: @params);
        }

        #endregion

        #region Warning

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(string message)
        {
            Log(LogLevel.Warning, message, _tagsMask);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(string format, params object[] @params)
        {
            Log(LogLevel.Warning, tagsMask: _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(uint tagsMask, string message)
        {
            Log(LogLevel.Warning, message, tagsMask | _tagsMask);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Warning, tagsMask: tagsMask | _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(string message, bool addStackTrace)
        {
            Log(LogLevel.Warning, message, _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Warning, tagsMask: _tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Warning, message, tagsMask | _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_WARNING)]
        public void Warning(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Warning, tagsMask: tagsMask | _tagsMask, addStackTrace: addStackTrace, format: format,
                @params: @params);
        }

        #endregion

        #region Error

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(string message)
        {
            Log(LogLevel.Error, message, _tagsMask);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(string format, params object[] @params)
        {
            Log(LogLevel.Error, tagsMask: _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(uint tagsMask, string message)
        {
            Log(LogLevel.Error, message, tagsMask | _tagsMask);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(uint tagsMask, string format, params object[] @params)
        {
            Log(LogLevel.Error, tagsMask: tagsMask | _tagsMask, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(string message, bool addStackTrace)
        {
            Log(LogLevel.Error, message, _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Error, tagsMask: _tagsMask, addStackTrace: addStackTrace, format: format, @params: @params);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(uint tagsMask, string message, bool addStackTrace)
        {
            Log(LogLevel.Error, message, tagsMask | _tagsMask, addStackTrace);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(uint tagsMask, bool addStackTrace, string format, params object[] @params)
        {
            Log(LogLevel.Error, tagsMask: tagsMask | _tagsMask, addStackTrace: addStackTrace, format: format,
                @params: @params);
        }

        /// <summary>
        /// Exception entries carry no message here. LogManager.Log wraps the exception directly and
        /// skips text formatting and stack-trace capture.
        /// </summary>
        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(Exception exception)
        {
            Log(LogLevel.Error, tagsMask: _tagsMask, exception: exception);
        }

        [Conditional(LogManager.LOGS_ERROR)]
        public void Error(uint tagsMask, Exception exception)
        {
            Log(LogLevel.Error, tagsMask: tagsMask | _tagsMask, exception: exception);
        }

        #endregion

        /// <summary>
        /// This is the shared sink for every overload, and parameters left at their defaults mean
        /// the caller gave no value. Its filter is applied in addition to the global check in
        /// LogManager.Log, so an entry must pass both the instance switches and the global ones.
        /// </summary>
        private void Log(LogLevel logLevel, string message = null, uint tagsMask = 0,
            bool addStackTrace = false,
            Exception exception = null,
            string format = null, object[] @params = null)
        {
            // An entry whose level compares below this instance's threshold is dropped here,
            // before any formatting or allocation takes place.
            if (Disabled || logLevel < LogsSeverity) return;

            // LogManager.Log skips two frames when it captures a stack trace. On this path those
            // frames are LogManager.Log and this method, so the trace begins at the public
            // overload of this class that was called.
            LogManager.Log(logLevel, message, tagsMask, addStackTrace, exception, format, @params);
        }
    }
}
