/*
 * Serilog filter that throttles repeated exceptions. Each exception's runtime type has its own
 * counter, and the first registry rule whose IsFor matches decides whether this occurrence passes.
 * A rule lets its first AllowFirstCount occurrences through, then only counts that are multiples
 * of SampleEachCount, or none when SampleEachCount is uint.MaxValue. Events without an exception
 * always pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Serilog.Core;
using Serilog.Events;

using Pelberia.Client.Media.Exceptions;

namespace Pelberia.Infrastructure.Editor.Utilities;

public class ExceptionsThresholdLogFilter : ILogEventFilter
{
    private readonly IList<IExceptionTypeEventFilter> _typeRegistry = new List<IExceptionTypeEventFilter>();

    /// <summary>
    /// Keyed by exact runtime type, so subclasses count separately; entries are never removed.
    /// </summary>
    private readonly Dictionary<Type, uint> _exceptionsCounter = new();

    private readonly object _locker = new();

    public ExceptionsThresholdLogFilter()
    {
        // Order matters because FirstOrDefault takes the first match; the default rule matches
        // everything, so it must stay last or it would hide the others.
        this._typeRegistry.Add(new FilterOutExceptionTypeEventFilter<OfflineMediaSyncException>());
        this._typeRegistry.Add(new DisposedFileStreamExceptionTypeEventFilter());
        this._typeRegistry.Add(new DefaultExceptionTypeEventFilter());
    }

    public bool IsEnabled(LogEvent logEvent)
    {
        Exception pexc = logEvent.Exception;
        if (pexc == null)
        {
            return true;
        }

        Type pexcType = pexc.GetType();
        uint pexcCount = 0U;
        // The lock makes the read, increment and write one step across logging threads.
        lock (this._locker)
        {
            if (this._exceptionsCounter.ContainsKey(pexcType))
            {
                pexcCount = this._exceptionsCounter[pexcType];
            }

            this._exceptionsCounter[pexcType] = ++pexcCount;
        }

        IExceptionTypeEventFilter configuration = this._typeRegistry.FirstOrDefault(r => r.IsFor(pexc));
        return this.EventSampling(pexcCount, configuration);
    }

    private bool EventSampling(uint counter, IExceptionTypeEventFilter configuration)
    {
        // Default rule: counts 1 to 100 pass, then only 200, 300 and so on, since for example 250
        // % 100 is not 0.
        if (counter <= configuration.AllowFirstCount)
        {
            return true;
        }

        // With AllowFirstCount 0, this branch drops every occurrence for filter-out rules before
        // any modulo is taken.
        if (configuration.SampleEachCount == uint.MaxValue)
        {
            return false;
        }

        return (counter % configuration.SampleEachCount) == 0;
    }

    private class FilterOutExceptionTypeEventFilter<TException> : IExceptionTypeEventFilter
        where TException : Exception
    {
        public uint AllowFirstCount => 0U;

        public uint SampleEachCount => uint.MaxValue;

        public bool IsFor(Exception type)
        {
            return type.GetType() == typeof(TException);
        }
    }

    private class DefaultExceptionTypeEventFilter : IExceptionTypeEventFilter
    {
        public uint AllowFirstCount => 100U;

        public uint SampleEachCount => 100U;

        public bool IsFor(Exception type) => true;
    }

    private class DisposedFileStreamExceptionTypeEventFilter : IExceptionTypeEventFilter
    {
        public uint AllowFirstCount => 3U;

        public uint SampleEachCount => 100000U;

        public bool IsFor(Exception type)
        {
            // The counter is per type, so ObjectDisposedExceptions that don't match this rule
            // still advance the count it samples: past 3, only multiples of 100000 pass.
            return ((type as ObjectDisposedException)?.StackTrace?.Contains("FileNotOpen") ?? false);
        }
    }
}
