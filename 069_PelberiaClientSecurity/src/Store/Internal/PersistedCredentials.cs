/*
 * Plain property bag that pairs a user name with its stored login tokens.
 */
using Pelberia.Data;

namespace Pelberia.Client.Security.Store.Internal
{
    internal class PersistedCredentials : IUserCredentials
    {
        public ILoginTokenSet Tokens { get; set; }

        public string UserName { get; set; }
    }
}
