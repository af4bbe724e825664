namespace TorvoLia
{
    /// <summary>Where the TorvoLia modules write their log lines (Core.Log).</summary>
    public interface ILog
    {
        void Log(string message);
        void LogWarning(string message);
        void LogError(string message);
    }
}
