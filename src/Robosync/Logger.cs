using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Robosync
{
    /// <summary>
    /// Writes the program's log through NLog. InitLogger sends it to a file in the log folder of
    /// the working directory and to the log viewer; SetLevel sets the lowest level written.
    /// </summary>
    public static class Logger
    {
        private static readonly NLog.Logger log = LogManager.GetLogger("Robosync");

        public static void InitLogger()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            FileTarget file = new FileTarget("file")
            {
                FileName = Path.Combine(Environment.CurrentDirectory, "log", "Robosync_${shortdate}.log"),
                Layout = "${longdate} ${level:uppercase=true} ${message}"
            };
            // The viewer is reached only from this lambda, so no field of Logger has a WPF type.
            MethodCallTarget viewer = new MethodCallTarget("viewer", (e, args) => WindowLog.Add(e.Level, e.FormattedMessage));
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            config.AddRule(LogLevel.Info, LogLevel.Fatal, viewer);
            LogManager.Configuration = config;
        }

        /// <summary>
        /// A task's Loglevel, such as "Debug" or "Warn"; an empty one gives Info.
        /// </summary>
        public static void SetLevel(string level)
        {
            LogLevel min = LogLevel.FromString(string.IsNullOrEmpty(level) ? "Info" : level);
            foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
            {
                rule.SetLoggingLevels(min, LogLevel.Fatal);
            }
            LogManager.ReconfigExistingLoggers();
        }

        public static void ViewerShow()
        {
            WindowLog.ViewerShow();
        }

        public static void Debug(string message) { log.Debug(message); }
        public static void Info(string message) { log.Info(message); }
        public static void Warn(string message) { log.Warn(message); }
        public static void Error(string message) { log.Error(message); }
    }
}
