using JetBrains.Annotations;
using Pelberia.Common;

namespace TelvaRia.Model
{
    public enum UserRole
    {
        /// <summary>
        /// None is 0, the default for a user with no role.
        /// </summary>
        None,

        ExternalCustomer,

        InternalLogger,

        Administrator,

        // The roles of the web API's user types.
        PLAYER,
        COACH
    }
}
