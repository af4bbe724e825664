/*
 * Pairs a user name with its login token set, both freely settable.
 */
using Duende.IdentityModel.OidcClient;
using Pelberia.Data;

namespace Pelberia.Client.Data.Authentication
{
    public class UserCredentials : IUserCredentials
    {
        public ILoginTokenSet Tokens { get; set; }

        public string UserName { get; set; }
    }
}
