/*
 * Writes plugin log messages to a timestamped file through NLog. GetInstance hands out one shared
 * object, and Initialize must run before anything is written. Until then LogDebug and LogError do
 * nothing, which IsLoggerReady reports.
 */
#nullable disable
using NLog;
using NLog.Layouts;
using NLog.Config;
using NLog.Targets;
using Tekla.Structures;

namespace Support
{
    internal class FileLogger
    {
        private static FileLogger _appLogger;
        private static readonly object _lock = new object();

        private NLog.Logger _logger;

        internal static FileLogger GetInstance()
        {
            if (_appLogger == null)
            {
                lock (_lock)
                {
                    _appLogger = new FileLogger();
                }
            }

            return _appLogger;
        }

        internal bool IsLoggerReady()
        {
            return _logger != null;
        }

        private FileLogger()
        {
        }

        internal void Initialize(string uri)
        {
            var loggingConfiguration = new LoggingConfiguration();

            var layout = new SimpleLayout("${longdate}|${level:uppercase=true}|${message}\n|${exception:format=ToString}");
            // The path is uri plus \temp\CI_logs\ and a prefix holding the current user, so each
            // user gets separate files.
            var path = uri + @"\temp\CI_logs\" + @"_User_" + TeklaStructuresInfo.GetCurrentUser() + @"_Log_";

            // The timestamp has second resolution, so each Initialize call normally starts a new
            // file; KeepFileOpen false opens the file for each write.
            FileTarget fileTarget = new FileTarget()
            {
                FileName = path + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".log",
                Layout = layout,
                KeepFileOpen = false,
                DeleteOldFileOnStartup = false
            };

            loggingConfiguration.AddTarget("File", fileTarget);
            // Only loggers named SelreVio at Debug level or above reach the file.
            var rule = new LoggingRule("SelreVio", LogLevel.Debug, fileTarget);
            loggingConfiguration.LoggingRules.Add(rule);

            // Assigning the configuration replaces the whole global NLog setup in the process, not
            // only this logger's part.
            LogManager.Configuration = loggingConfiguration;

            _logger = LogManager.GetLogger("SelreVio");
        }

        internal void LogDebug(string message)
        {
            if (_logger != null)
                _logger.Debug(message);
        }

        internal void LogError(System.Exception ex, string message = null)
        {
            if (_logger != null)
                _logger.Error(ex, message);
        }
    }
}
