using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using LanvaLix;

namespace Pelberia.Client
{
	/// <summary>
	/// Synergy Client extensions.
	/// </summary>
	public static class SynergyClientExtensions
	{
		/// <summary>
		/// Loads all <see cref="PagedResponse{T}"/> entries from an API.
		/// </summary>
		/// <typeparam name="T">Type of loaded data.</typeparam>
		/// <param name="client">Synergy Api client.</param>
		/// <param name="apiCall">Api call to get <see cref="PagedResponse{T}"/>.</param>
		/// <param name="statusCallback">Callback to notify about load progress.</param>
		/// <param name="options">Additional options to configure reload.</param>
		/// <param name="cancellation">Cancellation token.</param>
		public static async Task<IEnumerable<T>> GetAll<T>(this ISynergyClient client, Func<GetAllLoadOptions, Task<PagedResponse<T>>> apiCall, Action<GetAllLoadProgress> statusCallback = null, GetAllOptions options = null, CancellationToken cancellation = default(CancellationToken))
		{
			if (apiCall == null) throw new ArgumentNullException(nameof(apiCall));
			// A missing options object means the shared Default instance; it is only read here,
			// never changed.
			if (options == null) options = GetAllOptions.Default;
			// A no-op callback lets the rest of the method call statusCallback without null
			// checks.
			if (statusCallback == null) statusCallback = _ => { };

			var result = new List<T>();
			// -1 means the total is not yet known; the first response replaces it.
			int total = -1;
			int taken = 0;

			// A MaxParallelCalls of 1 or less takes the one-page-at-a-time path below.
			if (options.MaxParallelCalls > 1)
			{
				var tasks = new List<Task<PagedResponse<T>>>();

				int ready = 0;
				using (var semaphore = new SemaphoreSlim(options.MaxParallelCalls, options.MaxParallelCalls))
				{
					async Task<PagedResponse<T>> LimitedApiCall(int skip)
					{
						// The wait happens inside each task, so all page requests are created at
						// once but at most MaxParallelCalls run together.
						await semaphore.WaitAsync(cancellation);
						PagedResponse<T> response;
						try
						{
							response = await apiCall(new GetAllLoadOptions(skip, options.PageSize)).InternalConfigureAwait(options);
						}
						finally
						{
							// Released in finally so a failed call still frees its slot for the
							// other pages.
							semaphore.Release();
						}

						// Runs after the release and may run concurrently with other pages, so
						// ready and the reported counts are not guaranteed to be exact.
						ready += response.Result.Count;
						statusCallback(new GetAllLoadProgress(total, ready, response.Result.Count));
						return response;
					}

					// The first page is fetched alone to learn the total and the page size the
					// server actually returns.
					var currResult = await apiCall(new GetAllLoadOptions(taken, options.PageSize)).InternalConfigureAwait(options);
					result.AddRange(currResult.Result);
					total = currResult.TotalRecords;
					taken = currResult.Result.Count;
					// Offsets for later pages step by what the server returned, not by PageSize,
					// so a server that caps pages below PageSize still gets every record. If the
					// first page is empty this is 0 and the loop below does not run.
					int serverPageSize = taken;

					ready = taken;
					
					statusCallback(new GetAllLoadProgress(total, ready, currResult.Result.Count));
					while (taken < total && serverPageSize > 0 && !cancellation.IsCancellationRequested)
					{
						// Example: total 1000, taken 512, server page 512 gives 1024 > 1000, so the
						// final partial page is left for the sequential call after the parallel
						// batch.
						if (options.ExecLastRequestSequentially && taken + serverPageSize > total)
						{
							break;
						}

						tasks.Add(LimitedApiCall(taken));

						taken += serverPageSize;
					}

					await Task.WhenAll(tasks).InternalConfigureAwait(options);
					cancellation.ThrowIfCancellationRequested();
					// Pages are appended in request order, not completion order, so the result
					// keeps server order.
					result.AddRange(tasks.SelectMany(t => t.Result.Result));
				}

				// Runs after the semaphore is disposed, so this last request is not counted
				// against the parallel limit and reports no progress.
				if (options.ExecLastRequestSequentially && taken < total)
				{
					cancellation.ThrowIfCancellationRequested();
					var currResult = await apiCall(new GetAllLoadOptions(taken, options.PageSize)).InternalConfigureAwait(options);
					result.AddRange(currResult.Result);
				}
			}
			else
			{
				do
				{
					cancellation.ThrowIfCancellationRequested();
					var currResult = await apiCall(new GetAllLoadOptions(taken, options.PageSize)).InternalConfigureAwait(options);
					result.AddRange(currResult.Result);
					// The total is taken only from the first response; later changes on the server
					// do not move the stop point.
					if (total == -1) total = currResult.TotalRecords;
					// An empty page while taken is still below total ends the loop, since repeating
					// the same request would not advance.
					taken += currResult.Result.Count;
					statusCallback(new GetAllLoadProgress(total, taken, currResult.Result.Count));
					if (currResult.Result.Count == 0) break;
				}
				while (taken < total);
			}

			return result;
		}

		/// <summary>
		/// Loads all pages with the default options, which request the pages after the first in
		/// parallel.
		/// </summary>
		public static Task<IEnumerable<T>> LoadAllParallelPaged<T>(this ISynergyClient client, Func<GetAllLoadOptions, Task<PagedResponse<T>>> apiCall, CancellationToken cancellation = default)
			=> client.GetAll(apiCall, cancellation: cancellation);

		private static ConfiguredTaskAwaitable<TResult> InternalConfigureAwait<TResult>(this Task<TResult> task, GetAllOptions options)
		{
			return task.ConfigureAwait(options.ContinueOnCapturedContext);
		}
	}
}
