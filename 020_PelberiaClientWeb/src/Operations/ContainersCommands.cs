/*
 * Holds the client calls for containers and for the operations inventory: servers, data centers,
 * job handlers, STB devices and services. Each call builds a URI from the operations base address
 * in the settings and sends it through the shared web API client. Container calls sit under the
 * containers path, and that path also serves the inherited read/write operations through the
 * UrlPath override. The inventory listings hang directly off the base address and take optional
 * skip and take paging.
 */
using Pelberia.Api.Commands.Operations;
using System.Threading.Tasks;
using System.Threading;
using LanvaLix;
using LanvaLix.Operations;
using System;
using LanvaLix.Operations.Containers;
using Pelberia.Client.Web.Transport;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Web.Operations;

using Container = LanvaLix.Operations.Container;

public class ContainersCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : ReadWriteCommands<Container>(webApiClient, uriBuilder), IContainersCommands
{
    /// <summary>
    /// The primary-constructor parameters are copied into fields so this class's own methods can
    /// use them. The same client and builder instances are also passed to the base class.
    /// </summary>
    private readonly IWebApiClient webApiClient = webApiClient;
    private readonly IWebClientSettings settings = settings;
    private readonly IUriBuilder uriBuilder = uriBuilder;

    /// <summary>
    /// This overrides the base class's path for the inherited read/write calls and is recomputed
    /// from the current settings on each access.
    /// </summary>
    protected override string UrlPath => this.settings.OperationsBaseAddress + "/containers";

    public Task<Response<Container>> GetByName(string name, CancellationToken cancellationToken = default)
    {
        var uri = this.uriBuilder.Create(this.UrlPath, "name", name);
        return this.webApiClient.Get<Response<Container>>(uri, cancellationToken);
    }

    public Task<PagedResponse<Container>> GetDescendants(DocumentRef container, CancellationToken cancellationToken = default)
    {
        // Only the reference itself is checked, and the check runs before any URI is built. Its Id
        // is then used as a path segment exactly as given.
        if (container == null)
        {
            throw new ArgumentNullException(nameof(container));
        }

        // The segments are the id followed by descendants. For example, an id "c1" gives the
        // segments c1 and descendants under the containers path.
        var subUrl = new[]
        {
            container.Id, "descendants"
        }.AsEnumerable();

        var uri = this.uriBuilder.Create(this.UrlPath, subUrl.ToArray());
        return this.webApiClient.Get<PagedResponse<Container>>(uri, cancellationToken);
    }
    public Task<PagedResponse<Container>> Search(ContainerFilterType key, string value, CancellationToken cancellationToken = default)
    {
        // The filter key's ToString text becomes a path segment, followed by the raw value. For
        // example, key K and value v give search/K/v.
        var uri = this.uriBuilder.Create(this.UrlPath, "search", key.ToString(), value);
        return this.webApiClient.Get<PagedResponse<Container>>(uri, cancellationToken);
    }

    public Task<PagedResponse<Server>> GetServers(int? skip, int? take, CancellationToken cancellationToken = default)
    {
        // This uses the base address instead of UrlPath, so servers sit beside containers rather
        // than under them. Skip and take are nullable and are passed straight to the builder. The
        // other inventory listings below follow the same pattern.
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress, new[] { "servers" }, skip, take);
        return this.webApiClient.Get<PagedResponse<Server>>(uri, cancellationToken);
    }


    public Task<PagedResponse<DataCenter>> GetDataCenters(int? skip, int? take, CancellationToken cancellationToken = default)
    {
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress, ["data-centers"], skip, take);
        return this.webApiClient.Get<PagedResponse<DataCenter>>(uri, cancellationToken);
    }

    public Task<PagedResponse<JobHandler>> GetJobHandlers(int? skip, int? take, CancellationToken cancellationToken = default)
    {
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress, ["data-handlers"], skip, take);
        return this.webApiClient.Get<PagedResponse<JobHandler>>(uri, cancellationToken);
    }

    public Task<PagedResponse<StbDevice>> GetStbDevices(int? skip, int? take, CancellationToken cancellationToken = default)
    {
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress,  new[] { "stb-devices" }, skip, take);
        return this.webApiClient.Get<PagedResponse<StbDevice>>(uri, cancellationToken);
    }

    public Task<PagedResponse<Service>> GetServices(int? skip, int? take, CancellationToken cancellationToken = default)
    {
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress, ["services"], skip, take);
        return this.webApiClient.Get<PagedResponse<Service>>(uri, cancellationToken);
    }

    public Task<Response<string>> ResolveServiceUrl(string resolverId, ResolveUrlRequest request)
    {
        throw new NotImplementedException();
    }

    public Task<Response<List<ContainerServiceAsset>>> GetServiceStaticAssets(string gameId, string resolverId)
    {
        // This is sent as a POST with a null string body. The method has no token parameter, so
        // the caller cannot cancel it. The game id and resolver id follow
        // services/get-static-assets under the containers path.
        var uri = this.uriBuilder.Create(this.UrlPath, "services", "get-static-assets", gameId, resolverId);
        return this.webApiClient.Post<Response<List<ContainerServiceAsset>>>(uri, (string)null, CancellationToken.None);
    }

    public Task<Response<string>> ResolveServiceStaticAssetUrl(string gameId, string resolverId, string assetId)
    {
        throw new NotImplementedException();
    }

    public Task<Response> StopServiceAssetRecording(string gameId, string resolverId)
    {
        throw new NotImplementedException();
    }

    public Task<Response<List<ContainerServiceAssetSource>>> GetAvailableServiceGameSources(string gameId, string resolverId)
    {
        throw new NotImplementedException();
    }
}
