using System.Net.Http;
using System.Threading.Tasks;

#nullable enable

namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Interface for storing and resending failed HTTP requests to the telemetry service.
/// </summary>
public interface IHttpLocalStorageProvider
{
	/// <summary>
	/// Stores an HTTP request that failed to be sent to the telemetry service.
	/// </summary>
	/// <param name="requestData">Data representing the HTTP request that failed to send.</param>
	Task StoreRequestAsync(HttpRequestStorageData requestData);

	/// <summary>
	/// Loads an http telemetry request for replay, or null if no requests are currently available.
	/// </summary>
	/// <returns>HTTP request and the bookmark to use to commit replay.</returns>
	Task<(HttpRequestMessage request, HttpLocalStorageProvider.Bookmark newBookmark)?> LoadRequestAsync();

	/// <summary>
	/// Commits a replay of a stored request that was loaded by <see cref="LoadRequestAsync"/>.
	/// </summary>
	/// <param name="bookmark">The bookmark returned by <see cref="LoadRequestAsync"/>.</param>
	Task CommitBookmarkAsync(HttpLocalStorageProvider.Bookmark bookmark);
}
