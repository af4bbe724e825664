using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    /// <summary>
    /// Fills in the data that the given asset view models depend on.
    /// </summary>
    public interface IAssetResolver
    {
        /// <summary>
        /// Asynchronously resolves asset view models
        /// </summary>
        /// <param name="assets">List of asset view models</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Asynchronous task when completed</returns>
        Task Resolve(IList<ViewModel.AssetViewModel> assets, CancellationToken token = default);
    }
}
