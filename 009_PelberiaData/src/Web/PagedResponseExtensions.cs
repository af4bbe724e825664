using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaLix;

namespace Pelberia.Data.Web;

/// <summary>
/// Helpers that keep requesting pages until the reported total has been read.
/// </summary>
internal static class PagedResponseExtensions
{
    /// <summary>Reads all pages of a paged request.</summary>
    /// <param name="failedMessage">Message to throw if a response fails.</param>
    /// <param name="generator">
    /// Function to read each page. It is called with an integer that represents the read
    /// count so far; i.e., the number of results read in previous generator calls.
    /// </param>
    /// <param name="pagedResponseProjector">Projects the read items from the response to a page.</param>
    public static async Task<IEnumerable<TK>> ReadAll<T, TK>(string failedMessage,
        Func<int, Task<Response<T>>> generator,
        Func<Response<T>, PagedResponse<TK>> pagedResponseProjector)
        where T : class
        where TK : class
        =>
            await ReadAll<TK>(
                failedMessage,
                async readCount =>
                {
                    var response = await generator(readCount);
                    return pagedResponseProjector(response);
                });

    /// <summary>Reads all pages of a paged request.</summary>
    /// This method allows using a custom comparer.
    /// <param name="failedMessage">Message to throw if a response fails.</param>
    /// <param name="generator">
    /// Function to read each page. It is called with an integer that represents the read
    /// count so far; i.e., the number of results read in previous generator calls.
    /// </param>
    /// <param name="comparer">Used to compare items for equality.</param>
    public static async Task<IEnumerable<T>> ReadAll<T>(
        string failedMessage,
        Func<int, Task<PagedResponse<T>>> generator,
        IEqualityComparer<T> comparer = null)
        where T : class
    {
        // Offset passed to the generator; after pages of 50 and 50 items it is 100.
        var took = 0;
        var result = Enumerable.Empty<T>();
        bool readFurther = false;
        do
        {
            PagedResponse<T> presult = await generator(took);
            // Throws before a null check, so the generator must not return null.
            presult.ThrowIfFailedWhile(failedMessage);
            var paged = presult;

            if (paged is not null)
            {
                if (paged.Result is not null)
                {
                    result = result.Concat(paged.Result);
                    // A page with a null or empty Result adds nothing and ends the reading below.
                    took += paged.Result.Count;
                }

                var count = paged.TotalRecords;
                // Stops once took reaches TotalRecords, so a total of 0 means a single request.
                readFurther = took < count && paged.Result?.Count > 0;
            }
        }
        while (readFurther);

        if (comparer is not null)
        {
            // Duplicates across pages are removed only when a comparer is given; the sequence is
            // lazy and evaluated on enumeration.
            result = result.Distinct(comparer);
        }

        return result;
    }
}
