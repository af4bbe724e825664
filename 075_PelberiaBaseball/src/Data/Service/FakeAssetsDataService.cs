/*
 * Provides the IAssetsDataService queries on top of FakeAssetsDataServiceBase: pitch assets
 * selected by filter, report type, result and column, and the asset list for one game.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Data.Service;

public class FakeAssetsDataService : FakeAssetsDataServiceBase, IAssetsDataService
{
    public Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, DataPanelReports reportType, object result, object column)
    {
        throw new NotImplementedException();
    }

    public Task<IReadOnlyList<VideoAsset>> GetAssetsByGame(Game game, CancellationToken cancellation = default)
    {
        throw new NotImplementedException();
    }
}
