/*
 * ExecuteAndMeasure times the awaited callback, asks the subclass to count rows in the result, and
 * then has the subclass log both. Subclasses supply only the counting and the logging.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using TelvaRia.Model;

namespace TelvaRia.Data.Services.Performance
{
    public abstract class PerformanceCounterBase<TResult> : IPerformanceCounterBase<TResult>
    {
        protected abstract void LogPerformance(int rowsCount, Stopwatch stopWatch);
        protected abstract int GetRowsCount(TResult result);

        public async Task<TResult> ExecuteAndMeasure(Func<Task<TResult>> callback)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // If the callback throws, the exception propagates from here and nothing is logged.
            var result = await callback();
            
            sw.Stop();

            var rowsCount = GetRowsCount(result);

            LogPerformance(rowsCount, sw);

            return result;
        }

        /// <summary>
        /// Returns null when the id is absent, so unset filters are logged as null.
        /// </summary>
        protected uint? GetIid(EntityId? entityId)
        {
            return entityId?.Iid;
        }
    }
}
