/*
 * Gives each class a tagged logger through a cache keyed by type, with each log level declared as
 * a conditional method. A call to a level's method is kept only where that level's symbol is
 * defined at the call site, and the defines here are in effect for this file alone. The default
 * logger's methods have empty bodies, so any output depends on a SubLogger subclass that supplies
 * real ones.
 */
#define LOGS_ERROR
#define LOGS_INFO
#define LOGS_WARNING

using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Game.Logs
{
    public class DefaultSubLogger : SubLogger
    {
        private readonly string _tag;

        public DefaultSubLogger(string tag)
        {
            // The tag is stored with brackets and a trailing space, so tag "Mail" becomes "[Mail]
            // ".
            _tag = "[" + tag + "] ";
        }

        public override void LogEditor(string message)
        {
        }

        public override void Log(string message)
        {
        }

        public override void LogFormat(string message, params object[] args)
        {
        }

        public override void LogWarning(string message)
        {
        }

        public override void LogWarningFormat(string message, params object[] args)
        {
        }

        public override void LogError(string message)
        {
        }

        public override void LogErrorFormat(string message, params object[] args)
        {
        }
    }

    public static class LoggersRepository
    {
        /// <summary>
        /// Holds one logger per type, created on the first request and reused afterwards; entries
        /// are never removed.
        /// </summary>
        private static readonly Dictionary<Type, SubLogger> Loggers = new Dictionary<Type, SubLogger>();

        public static SubLogger Get(Type type)
        {
            SubLogger logger;
            if (!Loggers.TryGetValue(type, out logger))
            {
                logger = new DefaultSubLogger(type.Name);
                Loggers.Add(type, logger);
            }

            return logger;
        }

        public static T Get<T>() where T : SubLogger, new()
        {
            SubLogger logger;
            // Uses the same typeof(T) key as Get(Type), so if Get(Type) already stored a
            // DefaultSubLogger under that key, the as-cast below yields null unless T is
            // DefaultSubLogger.
            if (!Loggers.TryGetValue(typeof(T), out logger))
            {
                logger = new T();
                Loggers.Add(typeof(T), logger);
            }

            return logger as T;
        }
    }

    public abstract class SubLogger
    {
        [Conditional("UNITY_EDITOR")]
        public abstract void LogEditor(string message);

        [Conditional("LOGS_INFO")]
        public abstract void Log(string message);

        [Conditional("LOGS_INFO")]
        public abstract void LogFormat(string message, params object[] args);

        [Conditional("LOGS_WARNING")]
        public abstract void LogWarning(string message);

        [Conditional("LOGS_WARNING")]
        public abstract void LogWarningFormat(string message, params object[] args);

        [Conditional("LOGS_ERROR")]
        public abstract void LogError(string message);

        [Conditional("LOGS_ERROR")]
        public abstract void LogErrorFormat(string message, params object[] args);
    }
}
