/*
 * Contract for running an async load, measuring how long it takes and returning the load's result.
 */
using System;
using System.Threading.Tasks;

namespace TelvaRia.Data.Services.Performance
{
    public interface IPerformanceCounterBase<TResult>
    {
        Task<TResult> ExecuteAndMeasure(Func<Task<TResult>> callback);
    }
}
