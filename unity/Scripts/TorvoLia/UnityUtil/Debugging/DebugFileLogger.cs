using System;
using System.IO;
using UnityEngine;

namespace TorvoLia.UnityUtil.Debugging
{
    /// <summary>Debug lines that also go to a file (debug.log in the app's data folder), for flows hard to watch live.</summary>
    public static class DebugFileLogger
    {
        private static readonly object FileLock = new object();

        public static string LogFilePath => Path.Combine(Application.persistentDataPath, "debug.log");

        public static void Log(string message)
        {
            Debug.Log(message);
            try
            {
                lock (FileLock)
                {
                    File.AppendAllText(LogFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning("DebugFileLogger: cannot write " + LogFilePath + ": " + e.Message);
            }
        }
    }
}
