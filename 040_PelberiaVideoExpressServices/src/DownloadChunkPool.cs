/*
 * Pool whose Wait never blocks: every caller at once gets a lock that never reports failure and
 * releases nothing on Dispose.
 */
namespace Pelberia.VideoExpress.Services
{
    using System.Threading.Tasks;
    using Pelberia.VideoExpress.Model.Interfaces;

    public class DownloadChunkPool : IDownloadPool
    {
        public async Task<IDownloadLock> Wait(IDownloadRange file)
        {
            return new Lock();
        }

        private class Lock : IDownloadLock
        {
            public bool Failed => false;

            public void Dispose()
            {
            }
        }
    }
}
