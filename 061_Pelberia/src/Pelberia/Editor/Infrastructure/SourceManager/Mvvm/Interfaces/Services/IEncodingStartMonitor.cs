using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    /// <summary>
    /// Monitors an asset outcome for encoding request.
    /// </summary>
    public interface IEncodingStartMonitor
    {
        /// <summary>
        /// Asynchronously monitors an asset outcome for encoding request.
        /// </summary>
        /// <returns>True in the case of a successful start of the encoding, otherwise false.</returns>
        Task<bool> Monitor(string assetId, CancellationToken ct = default);
    }
}
