namespace Pelberia.Asset.EncodeClient
{
    public enum EncodingState
    {
        NotStarted,
        Encoding,
        /// <summary>
        /// Marked obsolete; nothing shown here sets it.
        /// </summary>
        [System.Obsolete]
        Paused,
        Completed,
        Stopped
    }
}
