/*
 * Sends each TorvoLia log level to the UnityEngine.Debug call of the same severity in the Unity
 * console.
 */
using TorvoLia;
using UnityEngine;

namespace MessageSystem
{
    /// <summary>The TorvoLia log written to Unity's console.</summary>
    public class LogUnity : ILog
    {
        public void Log(string message) => Debug.Log(message);

        public void LogWarning(string message) => Debug.LogWarning(message);

        public void LogError(string message) => Debug.LogError(message);
    }
}
