/*
 * Builds availability items for a set of asset IDs by combining local asset records from an
 * injected provider with the list of IDs a cloud HTTP service confirms it holds. Both lookups run
 * concurrently; the cloud query is split into batches of 500 posted as JSON, at most four at a
 * time, and only batches that succeed contribute IDs. The merged result marks cloud-only IDs as
 * fully present and derives each local asset's flags from its upload state and whether the cloud
 * listed it.
 */
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Serilog;

namespace Pelberia.Client.Media.Core.Lookup
{
  public class RemoteAssetsService : IRemoteAssetsService
  {
    public class AvailableAssetIdsResponse
    {
      public List<string> AssetIds { get; set; } = null!;
    }

    public class AvailableAssetIdsRequest
    {
      public List<string> AssetIds { get; set; } = null!;
    }

    private readonly string _serviceUrl;
    private readonly Func<IEnumerable<string>, Task<IEnumerable<LanvaLix.Assets.Asset>>> _dataProviderTask;
    private readonly Func<HttpClient> _httpClientFactory;

    private readonly Pelberia.Data.Web.IOnline _online;
    
    public RemoteAssetsService(
      string serviceUrl,
      Func<IEnumerable<string>, Task<IEnumerable<LanvaLix.Assets.Asset>>> dataProviderTask,
      Func<HttpClient> httpClientFactory,
      Pelberia.Data.Web.IOnline online
    )
    {
      _serviceUrl = serviceUrl ?? throw new ArgumentNullException(nameof(serviceUrl));
      _dataProviderTask = dataProviderTask ?? throw new ArgumentNullException(nameof(dataProviderTask));
      _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));

      _online = online;
    }

    public async Task<IEnumerable<HyperAssetMapItem>> GetAvailableAssets(
      IEnumerable<string> assetIds, CancellationToken token = default)
    {
      // Query local data without Http service
      
      var assetsDataTask = _dataProviderTask(assetIds);
      
      // Query Http service for availability
      
      var confirmedAssetsTask = GetCloudAssets(assetIds, token);

      await Task.WhenAll(assetsDataTask, confirmedAssetsTask)
        .ConfigureAwait(false);
      
      // Review results form the both

      var assets = await assetsDataTask.ConfigureAwait(false);
      
      // Cloud IDs absent from the local records become complete instances: cloud {A,B} and local
      // {B,C} give a full item for A, while B and C come from the local projection below, B with
      // HasInstance true and C false.
      var cloudAssetIds = await confirmedAssetsTask.ConfigureAwait(false);
      
      // Assets map by 'availableAssetIds'
      
      var availableAssets = cloudAssetIds.Except(
          assets.Select(a => a.AssetId))
        .Select(assetId => new HyperAssetMapItem(assetId)
        {
          HasInstance = true,
          IsFullInstance = true,
          IsComplete = true,
          LastUpdated = DateTime.UtcNow
        });

      // Both projections are lazy, so LastUpdated is stamped and the cloud list is searched when
      // the caller enumerates the result, not here.
      var mapItems = assets
        .Select(asset =>
        {
          var item = new HyperAssetMapItem(asset.AssetId)
          {
            HasInstance = cloudAssetIds.Contains(asset.AssetId),

            IsFullInstance = asset.Uploaded,

            IsComplete = asset.Uploaded,

            Presence = asset.UploadProgress,

            LastUpdated = DateTime.UtcNow,

            Length = asset.Length
          };

          // A local asset flagged for upload that the cloud doesn't list is only logged when it
          // already reports progress or completion; its item is returned unchanged.
          if (!item.HasInstance && asset.Upload)
          {
            // asset is about to be uploaded or it is on upload

            if (asset.Uploaded || asset.UploadProgress > 0f)
            {
              Log.Debug("Asset marked for upload isn't present on cloud {@AssetId} ", asset.AssetId);
            }
          }

          return item;
        });
      
      return availableAssets.Concat(mapItems);
    }

    // HTTP

    protected async Task<IEnumerable<string>> GetCloudAssets(
      IEnumerable<string> assetIds,
      CancellationToken token = default)
    {
      // Null or empty input returns an empty list without creating an HTTP client.
      if (assetIds is null)
      {
        return [];
      }

      var assetIdsArray = assetIds as string[] ?? assetIds.ToArray();

      if (assetIdsArray.Length == 0)
      {
        return [];
      }

      // One client is shared by all batches and disposed only after Parallel.ForEachAsync has
      // finished every batch.
      using var client = _httpClientFactory();
      
      // Cloud requires chunking here
      
      var results = new ConcurrentBag<IEnumerable<string>>();

      const int chunkSize = 500;
      
      // For example 1200 IDs become batches of 500, 500 and 200; results land in a ConcurrentBag,
      // so batch order is not kept.
      await Parallel.ForEachAsync(assetIdsArray.Chunk(chunkSize),
        new ParallelOptions { MaxDegreeOfParallelism = 4, CancellationToken = token },
        async (batch, token) =>
        {
          var batchResult = await _online.TryQuery(async () =>
              {
                var request = BuildRequest(HttpMethod.Post, _serviceUrl, new AvailableAssetIdsRequest
                {
                  AssetIds = batch.ToList()
                });

                using var response = await client.SendAsync(request, token)
                  .ConfigureAwait(false);

                response.EnsureSuccessStatusCode();

                return (await ParseResponse<AvailableAssetIdsResponse>(response)
                  .ConfigureAwait(false)).AssetIds;
              }
            ).ConfigureAwait(false)
            ;

          // A batch whose query fails or returns no list is dropped, so its IDs simply look absent
          // from the cloud.
          if (batchResult is { Success: true, Result: not null })
          {
            results.Add(batchResult.Result);
          }
        }).ConfigureAwait(false);
      
      return results.SelectMany(x => x).ToArray();
    }   

    protected HttpRequestMessage BuildRequest(HttpMethod method,
      string url, object? data = null)
    {
      var req = new HttpRequestMessage(method, url);
      // Always asks for JSON; a body is attached only when data is given.
      req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

      if (data != null)
      {
        req.Content = CreateRequestContent(data);
      }

      return req;
    }

    public static HttpContent CreateRequestContent(object data)
    {
      return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
    }

    public static async Task<TResponse> ParseResponse<TResponse>(HttpResponseMessage response)
    {
      return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync())!;
    }
  }
}
