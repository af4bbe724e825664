/*
 * Hands out client instances, either unauthenticated or built for a given user context; the
 * factory itself is disposable.
 */
using Pelberia.Client;
using Pelberia.Client.Web;

namespace Pelberia.Data.Web;

public interface IClientFactory : IDisposable
{
  IPelberiaClient GetUnauthenticatedClient();
  IPelberiaClient GetAuthenticatedClient(IUserContext user);
}
