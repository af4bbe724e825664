/*
 * Base for web providers that keeps the shared web client and assigns server-returned ids to
 * entities by position.
 */
using Pelberia.Client;
using LanvaLix;

namespace Pelberia.Baseball.Data.Provider.Web;

internal abstract class WebDataProviderBase : IWebDataProvider
{
    protected readonly ISynergyClient _webClient;

    protected WebDataProviderBase(ISynergyClient webClient)
    {
        _webClient = webClient;
    }

    protected void FillIds<T>(
        IEnumerable<T> entities, IEnumerable<string> ids)
        where T : IDocument
    {
        // Pairs entities and ids by index: entities [a, b] with ids [x, y] set a.Id = x and b.Id =
        // y. Fewer ids than entities makes ElementAt throw.
        for (int i = 0; i < entities.Count(); i++)
        {
            T v = entities.ElementAt(i);
            v.Id = ids.ElementAt(i);
        }
    }

    public bool IsCreatedOfflineInSameSession(string id)
    {
        // Doesn't make sense in this class. Let it fail.
        throw new System.InvalidOperationException();
    }
}
