using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
namespace LanvaLix.Helpers
{
    /// <summary>
    /// Gathers every page of a paged query into one list.
    /// </summary>
    public static class AllPagesResponseHelper
    {
        /// <summary>
        /// Calls getPageFunc with skip, a take of 10000 and no cancellation until as many items as
        /// TotalRecords are held or a page comes back empty.
        /// </summary>
        public static async Task<List<TApiModel>> GetData<TApiModel>(
            Func<int?, int?, CancellationToken, Task<PagedResponse<TApiModel>>> getPageFunc
        )
        {
            List<TApiModel> resultList = new List<TApiModel>();

            int skip = 0;
            int pageIndex = 0;

            int expectedItemCount;
            int retrievedItemCount = 0;

            do
            {
                // Skip moves forward by the size of the previous page; the first pass adds zero.
                skip += retrievedItemCount;

                // Example: with TotalRecords 25000 the calls use skip 0, 10000 and 20000, and stop
                // once 25000 items are held.
                var result = await getPageFunc(skip, 10000, CancellationToken.None);

                // If a page comes back empty while fewer than TotalRecords items are held, the
                // loop stops with the items gathered so far.
                retrievedItemCount = result.Result.Count;
                expectedItemCount = result.TotalRecords;
                resultList.AddRange(result.Result);
                pageIndex++;
            } while (expectedItemCount > resultList.Count && retrievedItemCount > 0);

            return resultList;
        }
    }
}
