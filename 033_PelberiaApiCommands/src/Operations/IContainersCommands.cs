/*
 * Adds lookups by name, descendants and filter to the read-write commands for Container. It also
 * adds paged listings of servers, data centers, job handlers, STB devices and services, and
 * service calls keyed by a resolver id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.Containers;
using Server = LanvaLix.Operations.Containers.Server;

namespace Pelberia.Api.Commands.Operations
{
    public interface IContainersCommands : IReadWriteCommands<Container>
    {
        Task<Response<Container>> GetByName(string name, CancellationToken cancellationToken = default);
        Task<PagedResponse<Container>> GetDescendants(DocumentRef container, CancellationToken cancellationToken = default);
        /// <summary>
        /// Pairs a ContainerFilterType key with a string value.
        /// </summary>
        Task<PagedResponse<Container>> Search(ContainerFilterType key, string value, CancellationToken cancellationToken = default);
        /// <summary>
        /// Server is the alias from the usings for the type in LanvaLix.Operations.Containers.
        /// Unlike other paged queries, these listings give skip and take no defaults, so callers
        /// must pass them, even as null.
        /// </summary>
        Task<PagedResponse<Server>> GetServers(int? skip, int? take, CancellationToken cancellationToken = default);
        Task<PagedResponse<DataCenter>> GetDataCenters(int? skip, int? take, CancellationToken cancellationToken = default);
        Task<PagedResponse<JobHandler>> GetJobHandlers(int? skip, int? take, CancellationToken cancellationToken = default);
        Task<PagedResponse<StbDevice>> GetStbDevices(int? skip, int? take, CancellationToken cancellationToken = default);
        Task<PagedResponse<Service>> GetServices(int? skip, int? take, CancellationToken cancellationToken = default);

        /// <summary>
        /// The service methods take no cancellation token, unlike the container queries above.
        /// </summary>
        Task<Response<string>> ResolveServiceUrl(string resolverId, ResolveUrlRequest request);
        /// <summary>
        /// The service asset methods are keyed by a game id together with a resolver id.
        /// </summary>
        Task<Response<List<ContainerServiceAsset>>> GetServiceStaticAssets(string gameId, string resolverId);
        Task<Response> StopServiceAssetRecording(string gameId, string resolverId);
        Task<Response<List<ContainerServiceAssetSource>>> GetAvailableServiceGameSources(string gameId, string resolverId);
    }
}
