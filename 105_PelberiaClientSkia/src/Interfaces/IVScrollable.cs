namespace Pelberia.Client.Skia.Interfaces
{
    /// <summary>
    /// Scrolls vertically by a relative offset.
    /// </summary>
    public interface IVScrollable
    {
        /// <summary>
        /// Scrolls the content vertically by adjusting its offset
        /// </summary>
        /// <param name="offset"></param>
        void ScrollVerticallyByOffset(double offset);
    }
}
