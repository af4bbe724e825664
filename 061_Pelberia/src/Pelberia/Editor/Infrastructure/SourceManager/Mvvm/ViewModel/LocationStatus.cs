namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel
{
    /// <summary>
    /// Represents the status of an asset location.
    /// </summary>
    public enum LocationStatus
    {
        /// <summary>
        /// Asset is ok.
        /// </summary>
        Ok,

        /// <summary>
        /// Asset has problems converting.
        /// </summary>
        ConversionError,

        /// <summary>
        /// Asset has unknown error.
        /// </summary>
        UnknownError,

        /// <summary>
        /// Asset is finalizing.
        /// </summary>
        Finalizing,
    }
}
