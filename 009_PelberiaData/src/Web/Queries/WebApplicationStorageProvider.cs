/*
 * Reads one named per-user storage record for an application from the remote config service and
 * removes duplicate copies of it. GetApplicationData gets the current user id, fetches every
 * record stored under the name, builds the entity from the last record, and has
 * CleanupApplictionsData delete all the earlier ones before returning. When no records come back,
 * it builds the entity from a null record.
 */
using Pelberia.Api.Commands.Config;
using Pelberia.Client;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using LanvaLix.Config;

namespace Pelberia.Data.Web.Queries
{
    using ApplicationId = LanvaLix.Config.ApplicationId;
    public class WebApplicationStorageProvider : IDataApplicationStorageProvider
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly IUserContext _userContext;
        private readonly ApplicationId _appId;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebApplicationStorageProvider(Func<CancellationToken, ISynergyClient> clientFactory, IUserContext userContext, ApplicationId appId, Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _userContext = userContext;
            _appId = appId;
            _ctsFactory = ctsFactory;
        }

        public async Task<ApplicationDataEntity> GetApplicationData(string name, CancellationToken cancellation = default)
        {
            var userId = _userContext.Current.UserId;
            // A null or empty user id stops the call before any request is made.
            if (string.IsNullOrEmpty(userId))
                throw new Exception("UserId is empty, configuration can not be queried.");

            var response = await _clientFactory(cancellation).Config.ApplicationStorage.GetUserData(_appId, userId, name, cancellationToken: _ctsFactory(cancellation));
            ServiceResponseChecker.ThrowIfFailedWhile(response, "getting user data");
            // Example: if three records come back, the third becomes the entity and the first two
            // are deleted. Because the cleanup is awaited, the caller also waits for those
            // deletes.
            if (response.Result is not null && response.Result.Count() > 0)
            {
                var storageEntity = response.Result.Last();
                await CleanupApplictionsData(response.Result);
                return ApplicationDataEntity.From(name, storageEntity);
            }
            else
            {
                return ApplicationDataEntity.From(name, null);
            }
        }

        private Task CleanupApplictionsData(IEnumerable<AppStorage>? result)
        {
            // A single record needs no deletion, so an already completed task is returned.
            if (result == null || result.Count() == 1)
                return Task.FromResult(1);

            Logger.Warning($"Deleting extra application data records for '{result.First().Directoryname}'.");
            // Every record except the last is deleted, the deletes run concurrently and none can
            // be cancelled. The last record is kept because GetApplicationData returns it.
            return Task.WhenAll(result.Take(result.Count() - 1).Select(async appData => await _clientFactory(CancellationToken.None).Config.ApplicationStorage.Delete(appData.Id)).ToArray());
        }
    }
}
