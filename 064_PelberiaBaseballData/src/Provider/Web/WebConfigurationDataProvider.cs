/*
 * Reads and writes application storage entries through the web client's configuration endpoints.
 * Owner listings are paged through GetAll with Skip and Take, then filtered on the first character
 * of each Id. Id lookups and the global entry each use a single call. Inserts and updates go
 * through the InsertCore and UpdateCore overrides that the base class defines.
 */
using Pelberia.Api.Commands.Config;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Config;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebConfigurationDataProvider : WebDataProviderBase<AppStorage>, IConfigurationDataProvider
{
    internal WebConfigurationDataProvider(ISynergyClient webClient, IdFactory idFactory) : base(webClient, idFactory) { }

    public async Task<IEnumerable<AppStorage>> GetByOwner(ApplicationId clientId, string ownerId, string directory, CancellationToken cancellation = default)
    {
        // The null-or-empty test runs first so that Id[0] is never read on an empty Id; ids "a1"
        // and "7x" are kept, while "_tmp" and "" are dropped.
        var result = await _webClient.GetAll<AppStorage>(o => _webClient.Config.ApplicationStorage.GetUserData(clientId, ownerId, directory, skip: o.Skip, take: o.Take, cancellation), cancellation: cancellation);

        // Keep only entries whose Id starts with a letter or digit
        return result.Where(l => !string.IsNullOrEmpty(l.Id) && char.IsLetterOrDigit(l.Id[0]));
    }

    public override async Task<IEnumerable<AppStorage>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
    {
        var response = await _webClient.Config.ApplicationStorage.Get(ids, cancellationToken: cancellation);
        return response.Result;
    }

    public async Task<AppStorage> GetGlobal(ApplicationId clientId, string directory, CancellationToken cancellation = default)
    {
        var defaultResponse = await _webClient.Config.ApplicationStorage.GetUserData(clientId, "Global", "App", cancellationToken: cancellation);
        // Only the first entry of the "Global" owner's "App" data is returned; a null Result or an
        // empty list yields null.
        return defaultResponse.Result?.FirstOrDefault();
    }

    public Task DeleteById(IEnumerable<string> configurationIds) => _webClient.Config.ApplicationStorage.Delete(configurationIds);

    protected override Task<Response<IEnumerable<string>>> InsertCore(IEnumerable<AppStorage> entities) => _webClient.Config.ApplicationStorage.Create(entities);

    protected override Task<Response> UpdateCore(IEnumerable<AppStorage> entities) => _webClient.Config.ApplicationStorage.Update(entities);
}
