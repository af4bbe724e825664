namespace Pelberia.Client.Media.Sync.Telemetry;

using System;

/// <summary>
/// OpenTelemetry attribute keys.
/// </summary>
public static class Keys
{
    /// <summary>
    /// Tag names attached to telemetry activities.
    /// </summary>
    public static class Properties
    {
        public static readonly String File = "file.name";
        public static readonly String Job = "job.status";
        public static readonly String AssetId = "asset.id";
    }
    
    /// <summary>
    /// Activity names; Upload is chosen for live jobs once encoding is done.
    /// </summary>
    public static class Activities
    {
        /// <summary>
        /// Хэндлинг констант и имен активности для видео.
        /// </summary>
        public static class Video
        {
            /// <summary>
            /// Процесс загрузки контента в локальное хранилище.
            /// </summary>
            public static readonly String Download = "video.download";
            
            /// <summary>
            /// Процесс загрузки интернет-трансляции в облако.
            /// </summary>
            public static readonly String LiveUpload = "video.live_upload";
            
            /// <summary>
            /// Процесс загрузки контента в облако.
            /// </summary>
            public static readonly String Upload = "video.upload";
        }
    }
}
