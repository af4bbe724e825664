/*
 * Reports how the previous session ended badly and sets up crash logging for the new one, at
 * startup. A leftover crash file is logged as fatal; otherwise a leftover ExitChecker marker
 * causes the captured stderr to be logged. Both files are read before they are deleted, so the new
 * CrashLogger starts with no old files at those paths, and ExitChecker.StartSession then lays down
 * a fresh marker.
 */
using System.IO;
using NativeComponents;
using Serilog;

namespace Pelberia.Editor.Avalonia.Mac.Services
{
    public static class CrashLoggerWireUp
    {
        public static void InitializeCrashLogging()
        {
            var crashLog = Path.Combine(Path.GetTempPath(), "Editor.crash");
            var stdErrorLog = Path.Combine(Path.GetTempPath(), "Editor.stderr");

            if (File.Exists(crashLog))
            {
                var log = ReadLog(crashLog);
                Log.Fatal("Application crash detected in the previous session.\n{CrashLog}", log);
            }
            else if (!ExitChecker.ExitedProperly())
            {
                var log = ReadLog(stdErrorLog);
                Log.Fatal("Application has not exited properly in the previous session. Reason is unknown. \n{StdErrorLog}", log);
            }

            DeleteLog(crashLog);
            DeleteLog(stdErrorLog);

            CrashLogger.Initialize(crashLog, stdErrorLog);
            ExitChecker.StartSession();
        }

        /// <summary>
        /// Returns an empty string for a missing file and an error text instead of throwing.
        /// </summary>
        private static string ReadLog(string logPath)
        {
            try
            {
                return File.Exists(logPath) ? File.ReadAllText(logPath) : string.Empty;
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Can't read log");
                return $"Can't read log, {e.Message}";
            }
        }

        private static void DeleteLog(string logPath)
        {
            try
            {
                File.Delete(logPath);
            }
            catch (System.Exception e)
            {
                Log.Debug(e, "Can't delete log");
            }
        }
    }
}
