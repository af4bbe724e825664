/*
 * Counts the operations in progress with a thread-safe counter and exposes whether any are running
 * as IsBusy. Raise and Lower change the counter atomically and then raise a change notice for
 * BusyCounter. The constructor's pipeline turns each new count into a bool and publishes it on the
 * UI thread. The extension methods wrap an awaited task so that every Raise is paired with a
 * Lower, even when the task throws.
 */
using System;
using ReactiveUI;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Timeline;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Common;

public class BusyIndicatorViewModel : ViewModelWithSubscriptions
{
  private readonly ObservableAsPropertyHelper<bool> _isBusy;
  private long _busyCounter;

  /// <summary>
  /// Interlocked.Read keeps the 64-bit read atomic on 32-bit platforms too, matching the
  /// Interlocked writes below.
  /// </summary>
  public long BusyCounter => Interlocked.Read(ref _busyCounter);
  public bool IsBusy => _isBusy.Value;

  public BusyIndicatorViewModel()
  {
    // The count maps to true only when it is above zero, so overlapping work stays busy until the
    // last caller lowers. For example, two raises and one lower leave a count of 1, and IsBusy is
    // still true.
    _isBusy = this
      .WhenAnyValue(o => o.BusyCounter)
      .Select(o => o > 0)
      .ObserveOnUI()
      .ToProperty(this, o => o.IsBusy)
      .DisposeWith(Disposables);
  }

  public void RaiseBusyIndicator()
  {
    Interlocked.Increment(ref _busyCounter);
    this.RaisePropertyChanged(nameof(BusyCounter));
  }

  public void LowerBusyIndicator()
  {
    Interlocked.Decrement(ref _busyCounter);
    this.RaisePropertyChanged(nameof(BusyCounter));
  }
}

public static class BusyIndicatorViewModelExtensions
{
  public static async Task<T> WithBusyIndicatorAsync<T>(this BusyIndicatorViewModel busyIndicatorViewModel, Task<T> act)
  {
    busyIndicatorViewModel.RaiseBusyIndicator();
    try
    {
      return await act;
    }
    finally
    {
      // The finally block lowers the counter even when the awaited task faults or is cancelled, so
      // a failed task cannot leave the indicator stuck on.
      busyIndicatorViewModel.LowerBusyIndicator();
    }
  }

  public static async Task WithBusyIndicatorAsync(this BusyIndicatorViewModel busyIndicatorViewModel, Task act)
  {
    busyIndicatorViewModel.RaiseBusyIndicator();
    try
    {
      await act;
    }
    finally
    {
      busyIndicatorViewModel.LowerBusyIndicator();
    }
  }
}
