/*
 * Wraps an application storage provider so that each GetApplicationData task is passed through the
 * given decorator before it reaches the caller, with the arguments going unchanged to the wrapped
 * provider.
 */
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Composition.QueriesDecoratos;

internal class ApplicationStorageProviderDecorator : IDataApplicationStorageProvider
{
    private readonly IDataApplicationStorageProvider _applicationStorageProvider;
    private readonly IDecorator _decorator;

    public ApplicationStorageProviderDecorator(IDataApplicationStorageProvider applicationStorageProvider, IDecorator decorator)
    {
        _applicationStorageProvider = applicationStorageProvider;
        _decorator = decorator;
    }
    
    /// <summary>
    /// The wrapped call starts first, so the decorator receives the already created task.
    /// </summary>
    public Task<ApplicationDataEntity?> GetApplicationData(string name, CancellationToken cancellation = default)
        => _decorator.Decorate<ApplicationDataEntity?>(_applicationStorageProvider.GetApplicationData(name, cancellation));
}
