/*
 * Fetches large result sets from a paged or id-batched API call and merges them into one list. The
 * id overload slices the id list into pages and runs up to three calls at a time. The paged
 * overload either reads the first page to learn the total and then requests the remaining offsets
 * concurrently, again with at most three in flight, or walks the pages one after another. Results
 * keep request order, and a cancellation that did not come from the caller's token is rethrown as
 * a TimeoutException. GetAllOptions carries the page size, parallelism and context-capture
 * settings, and the two structs carry the offset window and the progress numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;

namespace TelvaRia.Data.Extensions
{
    public static class ClientHelper
    {
        public static async Task<IEnumerable<T>> GetAllResults<T, TId>(Func<IReadOnlyCollection<TId>, Task<IEnumerable<T>>> apiCall,
                                                                       IReadOnlyCollection<TId> ids,
                                                                       int? pageSize = null,
                                                                       CancellationToken cancellationToken = default)
        {
            if (apiCall == null)
            {
                throw new ArgumentNullException(nameof(apiCall));
            }

            var result = new List<T>();

            // Only PageSize is overridden from pageSize; the other settings are copied from the
            // shared default.
            var options = GetAllOptions.Default;

            if (pageSize.HasValue)
            {
                options = new GetAllOptions
                {
                    PageSize = pageSize.Value, ExecuteInParalel = options.ExecuteInParalel, ContinueOnCapturedContext = options.ContinueOnCapturedContext
                };
            }

            try
            {
                // Limits concurrent calls to three: all page tasks are created at once, but each
                // waits here for a slot.
                var semaphore = new SemaphoreSlim(3, 3);

                async Task<IEnumerable<T>> TakeAllTaskFactory(IReadOnlyCollection<TId> idsPage)
                {
                    // Set only after WaitAsync succeeds. A wait cancelled by the token then does
                    // not release a slot it never took, which would push the count above its
                    // maximum of three and throw.
                    var releaseSemaphore = false;

                    try
                    {
                        await semaphore.WaitAsync(cancellationToken);

                        releaseSemaphore = true;

                        return await apiCall(idsPage);
                    }
                    finally
                    {
                        if (releaseSemaphore)
                        {
                            semaphore.Release();
                        }
                    }
                }

                var allTasks = new List<Task<IEnumerable<T>>>();

                // The page count is the ceiling of ids divided by PageSize: 2500 ids at 1024 per
                // page give 3 pages of 1024, 1024 and 452, and no ids give no pages and an empty
                // result.
                for (var i = 0; i < Math.Ceiling((double) ids.Count / options.PageSize); i++)
                {
                    var idsPage = ids.Skip(i * options.PageSize).Take(options.PageSize).ToArray();
                    var task = TakeAllTaskFactory(idsPage);
                    allTasks.Add(task);
                }

                await Task.WhenAll(allTasks).InternalConfigureAwait(options);

                // Every task has completed by now, so Result does not block; results are joined in
                // page order, not completion order.
                result.AddRange(allTasks.SelectMany(t => t.Result));

                return result;
            }
            catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException("The operation has timed out", ex);
            }
        }

        public static async Task<IEnumerable<T>> GetAllResults<T>(Func<GetAllLoadOptions, Task<PagedResponse<T>>> apiCall,
                                                                  Action<GetAllLoadProgress> statusCallback,
                                                                  GetAllOptions options,
                                                                  CancellationToken cancellationToken = default)
        {
            if (apiCall == null)
            {
                throw new ArgumentNullException(nameof(apiCall));
            }

            // Null options fall back to the shared default instance and a null callback to a
            // no-op, so later code never checks either.
            options = options ?? GetAllOptions.Default;
            statusCallback = statusCallback ?? (p => { });

            var result = new List<T>();
            // -1 marks that the total has not been read yet; the sequential loop takes it from the
            // first response only.
            var total = -1;
            var taken = 0;

            try
            {
                if (options.ExecuteInParalel)
                {
                    var tasks = new List<Task<PagedResponse<T>>>();

                    // The first page is fetched alone because its TotalRecords decides how many
                    // further requests to schedule.
                    var firstResult = await apiCall(new GetAllLoadOptions(taken, options.PageSize))
                                           .InternalConfigureAwait(options);

                    result.AddRange(firstResult.Result);
                    total = firstResult.TotalRecords;
                    taken = firstResult.Result.Count;

                    var ready = taken;
                    statusCallback(new GetAllLoadProgress(total, ready, firstResult.Result.Count));

                    var semaphore = new SemaphoreSlim(3, 3);

                    async Task<PagedResponse<T>> TakeAllTaskFactory(int skip, int take)
                    {
                        var releaseSemaphore = false;

                        try
                        {
                            await semaphore.WaitAsync(cancellationToken);

                            releaseSemaphore = true;

                            return await apiCall(new GetAllLoadOptions(skip, take));
                        }
                        finally
                        {
                            if (releaseSemaphore)
                            {
                                semaphore.Release();
                            }
                        }
                    }

                    // Offsets start at the first page's actual count and then step by PageSize.
                    // With total 3000, PageSize 1024 and a full first page, requests go out for
                    // skip 1024 and 2048, and the loop stops at 3072.
                    while (taken < total)
                    {
                        var task = TakeAllTaskFactory(taken, options.PageSize);

                        // Progress is reported as each page finishes, in completion order;
                        // continuations may run concurrently, hence the atomic add on ready.
                        task.ContinueWith(r =>
                                          {
                                              if (r.Status == TaskStatus.RanToCompletion)
                                              {
                                                  var readyNow = Interlocked.Add(ref ready, r.Result.Result.Count);
                                                  statusCallback(new GetAllLoadProgress(total, readyNow, r.Result.Result.Count));
                                              }
                                          },
                                          cancellationToken);

                        tasks.Add(task);
                        taken += options.PageSize;
                    }

                    await Task.WhenAll(tasks).InternalConfigureAwait(options);

                    // The first page was added above; the rest follow in request order.
                    result.AddRange(tasks.SelectMany(t => t.Result.Result));
                }
                else
                {
                    // In sequential mode the offset advances by what each page actually returned;
                    // a page returning nothing while below the total ends the loop, since asking
                    // again would not advance.
                    do
                    {
                        var currentResult = await apiCall(new GetAllLoadOptions(taken, options.PageSize))
                                                 .InternalConfigureAwait(options);

                        result.AddRange(currentResult.Result);

                        if (total == -1)
                        {
                            total = currentResult.TotalRecords;
                        }

                        taken += currentResult.Result.Count;

                        statusCallback(new GetAllLoadProgress(total, taken, currentResult.Result.Count));

                        if (currentResult.Result.Count == 0)
                        {
                            break;
                        }
                    }
                    while (taken < total);
                }

                return result;
            }
            catch (OperationCanceledException ex) when (!cancellationToken.IsCancellationRequested)
            {
                throw new TimeoutException("The operation has timed out", ex);
            }
        }

        /// <summary>
        /// Convenience overload that packs flat arguments into a new GetAllOptions and delegates to
        /// the options-based overload.
        /// </summary>
        public static async Task<IEnumerable<T>> GetAllResults<T>(Func<GetAllLoadOptions, Task<PagedResponse<T>>> apiCall,
                                                                  Action<GetAllLoadProgress> statusCallback = null,
                                                                  int pageSize = GetAllOptions.DefaultPageSize,
                                                                  bool executeInParalel = GetAllOptions.DefaultExecuteInParalel,
                                                                  bool continueOnCapturedContext = GetAllOptions.DefaultContinueOnCapturedContext,
                                                                  CancellationToken cancellationCheckToken = default)
        {
            try
            {
                return await GetAllResults(apiCall,
                                           statusCallback,
                                           new GetAllOptions
                                           {
                                               PageSize = pageSize, ExecuteInParalel = executeInParalel, ContinueOnCapturedContext = continueOnCapturedContext
                                           },
                                           cancellationCheckToken);
            }
            catch (OperationCanceledException ex) when (!cancellationCheckToken.IsCancellationRequested)
            {
                throw new TimeoutException("The operation has timed out", ex);
            }
        }

        /// <summary>
        /// With the default of true, continuations resume on the captured synchronization context;
        /// false lets them continue on any thread.
        /// </summary>
        private static ConfiguredTaskAwaitable<TResult> InternalConfigureAwait<TResult>(this Task<TResult> task, GetAllOptions options)
        {
            return task.ConfigureAwait(options.ContinueOnCapturedContext);
        }
    }

    public class GetAllOptions
    {
        public const int DefaultPageSize = 1024;
        public const bool DefaultExecuteInParalel = true;
        public const bool DefaultContinueOnCapturedContext = true;

        /// <summary>
        /// One shared mutable instance, so changing its properties changes the settings of every
        /// call that falls back to Default.
        /// </summary>
        public static GetAllOptions Default = new GetAllOptions();

        public int PageSize { get; set; } = DefaultPageSize;
        public bool ExecuteInParalel { get; set; } = DefaultExecuteInParalel;
        public bool ContinueOnCapturedContext { get; set; } = DefaultContinueOnCapturedContext;
    }

    /// <summary>
    /// Offset window passed to the paged apiCall: Skip is the number of records to pass over, and
    /// Take is the requested page size.
    /// </summary>
    public struct GetAllLoadOptions
    {
        public GetAllLoadOptions(int skip, int take)
        {
            Skip = skip;
            Take = take;
        }

        public int Skip { get; }
        public int Take { get; }
    }

    /// <summary>
    /// TotalCount is the total reported by the response, TotalTaken is the running count so far,
    /// and CurrentTaken is the size of the page just received.
    /// </summary>
    public struct GetAllLoadProgress
    {
        public GetAllLoadProgress(int totalCount, int totalTaken, int currentTaken)
        {
            TotalCount = totalCount;
            TotalTaken = totalTaken;
            CurrentTaken = currentTaken;
        }

        public int TotalCount { get; }
        public int TotalTaken { get; }
        public int CurrentTaken { get; }
    }
}
