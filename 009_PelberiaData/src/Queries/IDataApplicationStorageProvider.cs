using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Entities;
using DataEntities = Pelberia.Data.Entities;

namespace Pelberia.Data.Queries;

/// <summary>
/// Reads application data saved for the current user.
/// </summary>
public interface IDataApplicationStorageProvider
{
    /// <summary>
    /// This method retrieves the user data associated with an application
    /// the user is currently using.
    /// </summary>
    /// <param name="name">The name of the data to be retrieved.</param>
    /// <param name="cancellation">An eventual cancellation token to abort the operation.</param>
    /// <returns>
    /// The ApplicationData instance containing the entities being
    /// retrieved.
    /// </returns>
    Task<ApplicationDataEntity> GetApplicationData(string name, CancellationToken cancellation = default);
}
