namespace Avalonia.Controls.Platform
{
    /// <summary>
    /// Events extensions helper class
    /// </summary>
    public static class EventExtensions
    {

        /// <summary>
        /// Expose an ITopLevelNativeMenuExporter from a source as the RxITopLevelNativeMenuExporterEvents type
        /// for access to the event helpers
        /// </summary>
        /// <param name="item">An ITopLevelNativeMenuExporter object</param>
        /// <returns>RxITopLevelNativeMenuExporterEvents event helper type</returns>
        public static RxITopLevelNativeMenuExporterEvents Events(this ITopLevelNativeMenuExporter item)
        {
            // The source is not checked here, so a null item is stored as it is and fails only
            // when a stream is subscribed.
            return new RxITopLevelNativeMenuExporterEvents(item);
        }
    }
}
