namespace Pelberia.Editor.ViewModel.Services.Reporting
{
    /// <summary>
    /// Reporting service for creating and completing the printing/report savig process.
    /// </summary>
    public interface IReportingService : IDisposable
    {
        /// <summary>
        /// All services needs to be registered for service to work.
        /// </summary>
        void Start();
    }
}
