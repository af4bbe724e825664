/*
 * Disposable, startable collection that schedules items now or later and unschedules them. T is
 * contravariant, and params lets callers pass items one by one.
 */
using System;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local;

public interface IScheduledCollection<in T> : IDisposable
{
    void Start();
    void ScheduleItems(bool immediately, params T[] items);
    void UnscheduleItems(params T[] items);
}
