using System.Net.Http;

namespace Pelberia.Data.Web;

public interface IClientHttpClientFactory
{
    /// <summary>
    /// Returns a shared client, unlike GetNew and GetSimpleNew, which each create a fresh one.
    /// </summary>
    HttpClient Get();

    /// <summary>
    /// Returns a new HttpClient. This should not be used for any continuous
    /// messages (i.e. like heart beat messages), but should only be used for one off
    /// authentication message.
    /// </summary>
    HttpClient GetNew();

    /// <summary>
    /// A simple new client with no dependencies. This is used to issue commands
    /// that update the search index on the server without any additional traffic.
    /// </summary>
    HttpClient GetSimpleNew(Func<HttpClientHandler> handler);
}
