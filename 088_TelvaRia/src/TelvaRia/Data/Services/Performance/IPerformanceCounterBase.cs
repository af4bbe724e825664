using System;
using System.Threading.Tasks;

namespace TelvaRia.Data.Services.Performance
{
    /// <summary>
    /// Counter of execution time.
    /// </summary>
    /// <typeparam name="TResult">The type of factory method result.</typeparam>

    public interface IPerformanceCounterBase<TResult>
    {
        /// <summary>
        /// Takes a task factory rather than a started task, so the work can begin inside the
        /// measured call.
        /// </summary>
        Task<TResult> ExecuteAndMeasure(Func<Task<TResult>> callback);
    }
}
