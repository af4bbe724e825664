/*
 * Stores HTTP requests locally and loads the next one with a Bookmark, which callers pass back to
 * CommitBookmarkAsync.
 */
using System.Net.Http;

namespace Pelberia.Client.Telemetry;

public interface IHttpLocalStorageProvider
{
    Task StoreRequestAsync(HttpRequestMessage request);
    Task<(HttpRequestMessage, HttpLocalStorageProvider.Bookmark)?> LoadRequestAsync();
    Task CommitBookmarkAsync(HttpLocalStorageProvider.Bookmark bookmark);
}
