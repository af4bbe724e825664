/*
 * Limits concurrent lock holders to the configured DownloadMaxThreads, through the base pool's
 * semaphore.
 */
namespace Pelberia.VideoExpress.Services
{
    using Pelberia.VideoExpress.Model.Interfaces;

    public class DownloadFilePool : DownloadPool
    {
        public DownloadFilePool(IConfigurationService config) :
            base(config.DownloadMaxThreads)
        {
        }
    }
}
