using System.Collections.Generic;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;

/// <summary>
/// Hands out one shared operations monitor per asset id, created the first time that id is asked
/// for.
/// </summary>
public class AssetMonitorsRepository : IAssetMonitorsRepository
{
    public IAssetOperationsMonitor GetAssetOperationsMonitor(string assetId)
    {
        // The lock makes the check and the insert one step, so concurrent callers for a new id get
        // the same monitor. The code never removes entries.
        lock (_assetJobs)
        {
            if (!_assetJobs.TryGetValue(assetId, out var monitor))
            {
                monitor = new AssetOperationsMonitor();
                _assetJobs.Add(assetId, monitor);
            }
            return monitor;
        }
    }

    private readonly Dictionary<string, AssetOperationsMonitor> _assetJobs = new();
}
