/*
 * Fills in asset maps for a batch of asset view models. A single batched lookup call for all asset
 * Ids is awaited first. After it completes, each asset has its map built, with at most eight
 * assets in flight at once. Each asset's work runs through its own Process call under the
 * Resolving state.
 */
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;


public class AssetResolver : IAssetResolver
{
	private const int MaxResolveParallelism = 8;
	private readonly IHyperManagerService _hyperManagerService;
	public AssetResolver(IHyperManagerService hyperManagerService)
	{
		// A null service fails at construction rather than on the first Resolve.
		_hyperManagerService = hyperManagerService ?? throw new ArgumentNullException(nameof(hyperManagerService));
	}


	public async Task Resolve(IList<AssetViewModel> assets, CancellationToken token = default)
	{
		// Null or empty input returns without calling the service.
		if (assets == null || assets.Count == 0) return;

		var lookups = assets
		              .Select(assetModel => new HyperAssetLookup
		                                    {
			                                    AssetID = assetModel.Model.AssetId
		                                    })
		              .ToList();

		// Completes before any map is built, so every per-asset step below runs after the whole
		// batch lookup.
		await _hyperManagerService.ProcessAsync(lookups, token).ConfigureAwait(false);

		// Cancelling the token stops further items from starting and makes the returned task end
		// as canceled.
		await Parallel.ForEachAsync(assets,
		                            new ParallelOptions
		                            {
			                            MaxDegreeOfParallelism = MaxResolveParallelism,
			                            CancellationToken = token
		                            },
		                            async (assetModel, ct) =>
		                            {
			                            await AssignAssetMapAsync(assetModel, ct).ConfigureAwait(false);
		                            });
	}


	private Task AssignAssetMapAsync(AssetViewModel asset, CancellationToken token)
	{
		return asset.Process(
		                     AssetProcessingState.Resolving,
		                     () =>
		                     {
			                     // Checked again inside each item so an asset whose turn comes
			                     // after cancellation builds no map.
			                     token.ThrowIfCancellationRequested();

			                     var assetMap = _hyperManagerService.TryBuildHyperAssetMap(asset.Model.AssetId);
			                     // A null result leaves the asset's existing AssetMap untouched
			                     // instead of clearing it.
			                     if (assetMap is not null)
			                     {
				                     asset.AssetMap = new ReactiveHyperAssetMap(assetMap);
			                     }

			                     return Task.CompletedTask;
		                     });
	}
}
