/*
 * Progress reporting contract: items, stages and completion are reported, and observers receive
 * TPercent values.
 */
using System;

namespace Pelberia.Editor;

public interface IProgressProvider<out TPercent, in TData> : IObservable<TPercent>
{
    TPercent ProgressPercent { get; }
    void ReportItem(double index, int total, TData item, string entity);
    void ReportStage(int percent, string message);
    void ReportComplete();
}
