/*
 * Declares storage of AppStorage records. They can be read by application id, owner and directory,
 * by ids, or as one global record per application and directory. It also does batch insert, update
 * and delete by id.
 */
using LanvaLix.Config;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ApplicationId = LanvaLix.Config.ApplicationId;

namespace Pelberia.Baseball.Data.Provider
{
    public interface IConfigurationDataProvider
    {
        Task<IEnumerable<AppStorage>> GetByOwner(ApplicationId clientId, string ownerId, string directory, CancellationToken cancellation = default);

        Task<IEnumerable<AppStorage>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default);

        /// <summary>
        /// Returns a single record, not a sequence as the other reads do.
        /// </summary>
        Task<AppStorage> GetGlobal(ApplicationId clientId, string directory, CancellationToken cancellation = default);

        Task Insert(IEnumerable<AppStorage> configurationData);

        Task Update(IEnumerable<AppStorage> configurationData);

        Task DeleteById(IEnumerable<string> configurationIds);
    }
}
