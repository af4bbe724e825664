namespace Pelberia.Client.Skia.Interfaces
{
    /// <summary>
    /// Scrolls horizontally by a relative offset.
    /// </summary>
    public interface IHScrollable
    {
        /// <summary>
        /// Scrolls the content horizontally 
        /// </summary>
        /// <param name="offset"></param>
        void ScrollHorizontallyByOffset(double offset);
    }
}
