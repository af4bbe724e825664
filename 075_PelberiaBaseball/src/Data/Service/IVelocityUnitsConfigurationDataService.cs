/*
 * Reads and stores a user's saved velocity unit as a MeasureVelocity value.
 */
using System.Threading.Tasks;

using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.Data.Service;

public interface IVelocityUnitsConfigurationDataService
{
    Task<MeasureVelocity> GetUserStoredVelocityUnit(User user);

    Task SetUserStoredVelocityUnit(User user, MeasureVelocity velocityUnit);
}
