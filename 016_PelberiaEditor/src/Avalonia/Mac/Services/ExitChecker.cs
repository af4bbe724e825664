/*
 * Detects whether the previous session ended through EndSession. It keeps a marker file in the
 * temp folder for the length of a session, so a marker present at startup means the last run did
 * not end cleanly.
 */
using System;
using System.IO;
using Serilog;

namespace Pelberia.Editor.Avalonia.Mac.Services
{
    public static class ExitChecker
    {
        static ExitChecker()
        {
            LockFileName = Path.Combine(Path.GetTempPath(), "EditorAppMarker");
        }

        private static readonly string LockFileName;

        public static bool ExitedProperly()
        {
            return !File.Exists(LockFileName);
        }

        public static void StartSession()
        {
            try
            {
                // A stale marker is deleted first because AppendAllText would otherwise extend the
                // old file.
                if (!ExitedProperly())
                {
                    EndSession();
                }

                File.AppendAllText(LockFileName, "lock");
            }
            catch (Exception exception)
            {
                Log.Warning(exception, "StartSession failed");
            }
        }

        public static void EndSession()
        {
            try
            {
                File.Delete(LockFileName);
            }
            catch (Exception exception)
            {
                Log.Warning(exception, "EndSession failed");
            }
        }
    }
}
