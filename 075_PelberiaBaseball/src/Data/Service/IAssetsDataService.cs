/*
 * Extends the base asset service with two video-asset lookups. One takes a filter, a report type
 * and untyped result and column values. The other takes a game and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Data.Service;

public interface IAssetsDataService : IAssetsDataServiceBase
{
    Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, DataPanelReports reportType,
        object result, object column);


    Task<IReadOnlyList<VideoAsset>> GetAssetsByGame(Game game, CancellationToken cancellation = default);
}
