/*
 * Persists a per-application, per-user storage entry through the service client, creating it or
 * updating it depending on whether the entity already carries a storage id. Every call builds a
 * fresh client and cancellation token from the injected factories, and the response is handed to
 * ServiceResponseChecker with a phrase naming the action.
 */
using Pelberia.Client;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Data.Web.Commands;

using ApplicationId = LanvaLix.Config.ApplicationId;

public class WebApplicationStorageCommands : IDataApplicationStorageCommands
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    private readonly IUserContext _userContext;
    private readonly ApplicationId _appId;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

    public WebApplicationStorageCommands(Func<CancellationToken, ISynergyClient> clientFactory, bool relyOnServiceGeneratedIds, IUserContext userContext, ApplicationId appId, Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _userContext = userContext;
        _appId = appId;
        _ctsFactory = ctsFactory;
    }


    public Task SetApplicationData(ApplicationDataEntity entity)
    {
        // The user id is read from the user context at call time, so the entry belongs to whoever
        // is current when SetApplicationData runs, while the application id is the one fixed at
        // construction.
        var appStorageItem = new AppStorage
        {
            Id = entity.AppStorageId,
            Appid = _appId,
            Directoryname = entity.Name,
            Userid = _userContext.Current.UserId,
            Data = entity.Data,
            
        };
        
        // A null or empty AppStorageId selects Create; any other value selects Update of that id.
        // The Task<bool> from either path is returned as a plain Task.
        if (!string.IsNullOrEmpty(entity.AppStorageId))
        {
            return Update(appStorageItem);
        }
        else
        {
            return Create(appStorageItem);
        }
    }

    private async Task<bool> Update(AppStorage storageItem)
    {
        // The factory is given CancellationToken.None, and the token it returns is used both to
        // build the client and for the request itself.
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Config.ApplicationStorage.Update(storageItem, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "updating application storage");
        // Returns the inverse of the response's Failed flag after the checker has seen it.
        return !result.Failed;
    }

    private async Task<bool> Create(AppStorage storageItem)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Config.ApplicationStorage.Create(storageItem, cancellation);
         ServiceResponseChecker.ThrowIfFailedWhile(result, "creating application storage");
         return !result.Failed;
    }
}
