namespace Pelberia.Client.Skia.Interop
{
    /// <summary>
    /// Provides access to a native (platform-specific) control
    /// hosted within the Skia canvas.
    /// </summary>
    public interface INativeControlProvider
    {
        /// <summary>
        /// Gets the underlying native control instance.
        /// </summary>
        object GetControl();
    }

}
