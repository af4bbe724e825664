namespace Pelberia.Common.AnalyticsSystem
{
    /// <summary>
    /// Refer to its FLS documentation for more information.
    /// Do not change any data unless the documentation has been updated.
    /// </summary>
    public static class AnalyticsEvents
    {
        /// <summary>
        /// These values are the event names that get sent. Renaming a constant changes nothing, but
        /// changing a string value changes the reported event.
        /// </summary>
        public const string ContentSpawned = nameof(ContentSpawned);
        public const string EquipmentSelected = nameof(EquipmentSelected);
        public const string ContentSpawnedOutOfMemoryError = nameof(ContentSpawnedOutOfMemoryError);
        public const string ContentSpaceCreated = nameof(ContentSpaceCreated);
        public const string ContentSpaceDeleted = nameof(ContentSpaceDeleted);
        public const string ContentWebError = nameof(ContentWebError);
        public const string SessionJoined = nameof(SessionJoined);
        public const string SessionEnded = nameof(SessionEnded);
        public const string ImageCaptured = nameof(ImageCaptured);
        public const string VideoCaptured = nameof(VideoCaptured);
        public const string ScreenshotCaptured = nameof(ScreenshotCaptured);
        /// <summary>
        /// Unlike the others, this value differs from its constant name.
        /// </summary>
        public const string ScreenshotUploadBegin = "ScreenshotUpload";
    }
}
