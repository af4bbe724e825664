/*
 * Tracks whether a set of values has drifted from a snapshot. Each Track call adds an entry
 * holding its getter, a callback that receives the changed flag and an optional applicability
 * test, and subscribes the given change stream to the owner's onRefresh action; ObserveChanges
 * adds further triggers without adding entries. Subscriptions go into the owner's
 * CompositeDisposable, so they end when the owner disposes it. CaptureBaseline must run before
 * Refresh reports anything, and HasChanges reflects only the flags set by the last Refresh.
 */
namespace Pelberia.Editor.ViewModel.Utilities
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Reactive;
   using ReactiveUI;
   using System.Reactive.Linq;
   using System.Reactive.Disposables;

   public sealed class PendingChangeTracker
   {
      private readonly System.Reactive.Disposables.CompositeDisposable _disposables;
      private readonly Action _onRefresh;
      private readonly List<IEntry> _entries = new();

      public PendingChangeTracker(System.Reactive.Disposables.CompositeDisposable disposables, Action onRefresh)
      {
         _disposables = disposables ?? throw new ArgumentNullException(nameof(disposables));
         _onRefresh = onRefresh ?? throw new ArgumentNullException(nameof(onRefresh));
      }

      public bool HasChanges => _entries.Any(entry => entry.IsChanged);

      public void Track<T>(
         Func<T> getCurrent,
         Action<bool> setIsChanged,
         IObservable<Unit> changed,
         Func<bool>? isApplicable = null,
         Func<T, T, bool>? equals = null,
         Func<T, T>? captureBaseline = null)
      {
         ArgumentNullException.ThrowIfNull(getCurrent);
         ArgumentNullException.ThrowIfNull(setIsChanged);
         ArgumentNullException.ThrowIfNull(changed);

         // An entry added after CaptureBaseline has no baseline until CaptureBaseline is called
         // again, and Refresh skips it until then.
         _entries.Add(new Entry<T>(getCurrent, setIsChanged, isApplicable, equals ?? EqualityComparer<T>.Default.Equals, captureBaseline));

         changed
            .Subscribe(_ => _onRefresh())
            .DisposeWith(_disposables);
      }

      public void ObserveChanges(params IObservable<Unit>[] sources)
      {
         ArgumentNullException.ThrowIfNull(sources);

         foreach (var source in sources)
         {
            ArgumentNullException.ThrowIfNull(source);

            source
               .Subscribe(_ => _onRefresh())
               .DisposeWith(_disposables);
         }
      }

      public void CaptureBaseline()
      {
         foreach (var entry in _entries)
         {
            entry.CaptureBaseline();
         }
      }

      public void Refresh()
      {
         foreach (var entry in _entries)
         {
            entry.Refresh();
         }
      }

      private sealed class Entry<T> : IEntry
      {
         private readonly Func<T> _getCurrent;
         private readonly Action<bool> _setIsChanged;
         private readonly Func<bool>? _isApplicable;
         private readonly Func<T, T, bool> _equals;
         private readonly Func<T, T>? _captureBaseline;

         /// <summary>
         /// default! only satisfies nullability; _hasBaseline, not this value, decides whether a
         /// comparison is made.
         /// </summary>
         private T _baseline = default!;
         private bool _hasBaseline;

         public Entry(Func<T> getCurrent, Action<bool> setIsChanged, Func<bool>? isApplicable, Func<T, T, bool> equals, Func<T, T>? captureBaseline)
         {
            _getCurrent = getCurrent;
            _setIsChanged = setIsChanged;
            _isApplicable = isApplicable;
            _equals = equals;
            _captureBaseline = captureBaseline;
         }

         public bool IsChanged { get; private set; }

         public void CaptureBaseline()
         {
            var current = _getCurrent();
            // When captureBaseline is given, its result is stored instead of the current value;
            // without it, a reference-type baseline is the same instance getCurrent returned, so
            // mutating that instance also changes the baseline.
            _baseline = _captureBaseline is not null ? _captureBaseline(current) : current;
            _hasBaseline = true;
         }

         public void Refresh()
         {
            if (!_hasBaseline)
            {
               return;
            }

            // A null isApplicable, or one returning true, counts as applicable; returning false
            // forces an unchanged result whatever the values are.
            var changed = _isApplicable?.Invoke() != false && !_equals(_getCurrent(), _baseline);
            IsChanged = changed;
            _setIsChanged(changed);
         }
      }

      private interface IEntry
      {
         bool IsChanged { get; }
         void CaptureBaseline();
         void Refresh();
      }
   }
}
