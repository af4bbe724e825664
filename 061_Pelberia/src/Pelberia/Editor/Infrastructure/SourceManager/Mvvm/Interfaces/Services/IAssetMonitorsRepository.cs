/*
 * Looks up the operations monitor that belongs to an asset id.
 */
namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IAssetMonitorsRepository
    {
        IAssetOperationsMonitor GetAssetOperationsMonitor(string assetId);
    }
}
