/*
 * Wraps a ReactiveUI ReactiveList with an asynchronous, cancellable load. InitLoad stores the load
 * function, a condition, a transform and a completion callback. Each load runs LoadInternal, which
 * clears the items, awaits the function and adds its result. Loads share a counter and a token
 * tuple, so a load overtaken by a newer one neither adds its old items nor clears IsLoading. Load
 * with a CancellationTokenSource first cancels the running load through a stored action; Load with
 * a CancellationToken does not. The list members and change observables are forwarded to the inner
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;

namespace Pelberia.Common.Collections
{
    public class LoadableCollection<T> : ReactiveObject, ILoadableCollection<T>, IList, ICollection, IDisposable
    {
        /// <summary>
        /// Holds the items; the list members below read and write it.
        /// </summary>
        private readonly ReactiveUI.ReactiveList<T> _inner;

        /// <summary>
        /// Time and token of the latest started load, or a cancel marker written by the cancel
        /// action; LoadInternal compares its own tuple with it when it ends.
        /// </summary>
        private (DateTime, object) _loadTokenTuple;
        /// <summary>
        /// Number of loads started; each LoadInternal keeps the incremented value as its own
        /// number, so only the latest load still matches it.
        /// </summary>
        private int _loadCount;
        /// <summary>
        /// Set only by Load(CancellationTokenSource); it cancels that source and clears itself, so
        /// a second CancelLoad does not cancel again.
        /// </summary>
        private Action _cancelLoadAction;
        private Action<IEnumerable<T>> _afterLoad;
        private bool _isLoading;
        private Func<bool> _conditionToLoad;
        private Func<CancellationToken, Task<IEnumerable<T>>> _load;
        private Func<IEnumerable<T>, IEnumerable<T>> _loadPredicate;
        private Func<object> _loadTokenGetter;
        private IDisposable _loadNeededSubscription;

        private ISubject<Unit> _loadedSubject;

        private readonly Subject<Exception> _thrownExceptions = new Subject<Exception>();


        /// <summary>
        /// When false, load errors other than cancellation are logged and pushed to
        /// ThrownExceptions instead of leaving Load as exceptions.
        /// </summary>
        public bool ThrowExceptionsOnLoad { get; set; } = true;

        /// <summary>
        /// When true, items are cleared before the load function runs and an overtaken load's
        /// result is dropped; when false, each result is appended to the current items.
        /// </summary>
        public bool ClearItemsBeforeLoad { get; set; } = true;


        /// <summary>
        /// isInitialLoading lets IsLoading start true before any load runs. The defaults set by
        /// InitLoad leave no load function, so a Load before a real InitLoad throws.
        /// </summary>
        public LoadableCollection(bool isInitialLoading = false)
        {
            _inner = CreateInner();

            IsLoading      = isInitialLoading;

            InitLoad(null, null, null, null, null);
        }

        /// <summary>
        /// Notifications go through the main thread scheduler, so subscribers run on the UI thread
        /// even when the load finished elsewhere.
        /// </summary>
        /// <summary>
        /// The load errors that ThrowExceptionsOnLoad = false keeps from the caller.
        /// </summary>
        public IObservable<Exception> ThrownExceptions => _thrownExceptions;

        /// <summary>
        /// Created on first access; a load that ends before any code has read Loaded sends nothing,
        /// because LoadInternal only notifies an existing subject. Once it exists, each load end
        /// emits once, whether the load succeeded, failed or was cancelled.
        /// </summary>
        public IObservable<Unit> Loaded => _loadedSubject ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

        public bool IsLoading
        {
            get => _isLoading;
            private set => this.RaiseAndSetIfChanged(ref _isLoading, value);
        }


        /// <summary>
        /// Ends only the LoadWhen subscription; a running load is not cancelled.
        /// </summary>
        public void Dispose()
        {
            _loadNeededSubscription?.Dispose();
        }

        /// <summary>
        /// Each call replaces all five delegates; an omitted one falls back to its default: load
        /// always allowed, result unchanged, no callback, no token.
        /// </summary>
        public void InitLoad(Func<CancellationToken, Task<IEnumerable<T>>> loadFunc, Func<bool> canLoad = null,
            Func<IEnumerable<T>, IEnumerable<T>> transformFunc = null, Action<IEnumerable<T>> onComplete = null,
            Func<object> selector = null)
        {
            _load             = loadFunc;
            _conditionToLoad  = canLoad ?? (() => true);
            _loadPredicate    = transformFunc ?? (v => v);
            _afterLoad        = onComplete ?? (v => { });
            // This default yields a null object, so LoadInternal falls back to the current time as
            // token.
            _loadTokenGetter  = selector ?? (() => default);
        }

        /// <summary>
        /// Cancels the load started by Load(CancellationTokenSource), if any, and clears IsLoading
        /// at once, without waiting for that load to end.
        /// </summary>
        public void CancelLoad()
        {
            _cancelLoadAction?.Invoke();
            IsLoading = false;
        }

        public Task Load()
        {
            // A fresh source is always cancellable, so this load can be cancelled by the next Load
            // or by CancelLoad.
            return Load(new CancellationTokenSource());
        }

        /// <summary>
        /// The condition is checked here, before the running load is cancelled, so a refused load
        /// leaves the running one alone; LoadInternal then skips the check.
        /// </summary>
        public async Task Load(CancellationTokenSource token)
        {
            if (!_conditionToLoad())
            {
                return;
            }
            
            // Cancels the previous source-based load; IsLoading is false until LoadInternal sets
            // it again.
            CancelLoad();

            // With a null source no cancel action is stored, so this load cannot be stopped
            // through CancelLoad.
            if (token != null && token.Token.CanBeCanceled)
            {
                _cancelLoadAction = () =>
                {
                    token?.Cancel();
                    _cancelLoadAction  = null;
                    // Marks the current token tuple as cancelled, so it no longer matches the
                    // cancelled load's own tuple.
                    _loadTokenTuple    = (DateTime.Now, GetCanceledLoadObject());
                };
            }

            await LoadInternal(token?.Token ?? CancellationToken.None, false);
        }

        /// <summary>
        /// Each value of loadNeeded starts Load(), which cancels the running load; the returned
        /// task is not awaited. A new call replaces the previous subscription.
        /// </summary>
        public void LoadWhen<T1>(IObservable<T1> loadNeeded)
        {
            _loadNeededSubscription?.Dispose();

            _loadNeededSubscription = loadNeeded.Subscribe(v => Load());
        }

        /// <summary>
        /// Unlike Load(CancellationTokenSource), this does not cancel a running load, and the
        /// condition is checked inside LoadInternal.
        /// </summary>
        public async Task Load(CancellationToken token)
        {
            await LoadInternal(token, true);
        }

        protected virtual async Task LoadInternal(CancellationToken token, bool checkConditionToLoad = true)
        {
            // Only InitLoad with a load function sets _load; the constructor leaves it null.
            if (_load == null)
                throw new InvalidOperationException(
                    "You should call method InitLoad for set a load action before calling any Load()");

            if (checkConditionToLoad && !_conditionToLoad())
                return;

            // A null token from the selector is replaced by the boxed current time.
            var loadToken = _loadTokenGetter.Invoke() ?? DateTime.Now;

            var loadTokenTuple = (DateTime.Now, loadToken);
            _loadTokenTuple = loadTokenTuple;
            // Example: load A takes number 1 and, while it awaits, load B takes 2; when A resumes,
            // 1 != 2, so A drops its result and leaves IsLoading to B.
            var loadNumber = ++_loadCount;

            IsLoading = true;

            try
            {
                if (ClearItemsBeforeLoad)
                {
                    // Items are cleared before the await, so the collection stays empty while the
                    // load function runs.
                    Clear();
                }

                // Reacting to the token is up to the load function; an OperationCanceledException
                // it throws is swallowed below.
                var result = await _load.Invoke(token);

                // A load started meanwhile has cleared the items and adds its own, so this older
                // result is not added beside it.
                if (result == null || ClearItemsBeforeLoad && loadNumber != _loadCount)
                    return;

                // Applied only to a non-null result of a load that was not overtaken.
                result = _loadPredicate.Invoke(result);

                // The predicate's result is enumerated twice, once by AddRange and once by
                // onComplete. A lazy sequence is therefore evaluated twice.
                AddRange(result);
                _afterLoad.Invoke(result);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e) when (!ThrowExceptionsOnLoad)
            {
                // Reached only when ThrowExceptionsOnLoad is false; otherwise the exception leaves
                // Load after the finally block has run.
                this.Log().Error(e);
                _thrownExceptions.OnNext(e);
            }
            finally
            {
                // IsLoading is cleared only by the latest load. It stays set while a newer load,
                // started during this one, still runs; that load clears it when it ends.
                // Tuple equality compares the time and the token with Equals.
                if (_loadTokenTuple == loadTokenTuple
                    // the latest load after CancelLoad marked its tuple
                    || loadNumber == _loadCount)
                {
                    IsLoading = false;
                }
                // else a newer load runs, and it or CancelLoad() sets the IsLoading status

                _loadedSubject?.OnNext(new Unit());
            }
        }

        private static bool IsCanceledLoadObject(object value)
        {
            return value is OperationCanceledException;
        }

        private object GetCanceledLoadObject()
        {
            // A new exception instance on each call, so the marked tuple differs from every load's
            // own token.
            return new OperationCanceledException();
        }

        private ReactiveUI.ReactiveList<T> CreateInner()
        {
            // Forwarding the inner list's property notifications lets bindings to properties such
            // as Count on this object update.
            var inner = new ReactiveUI.ReactiveList<T>();

            inner.PropertyChanged  += _inner_PropertyChanged;
            inner.PropertyChanging += _inner_PropertyChanging;

            return inner;
        }

        private void _inner_PropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            this.RaisePropertyChanging(e.PropertyName);
        }

        private void _inner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }


        // Delegated methods of internal ReactiveUi List

        #region Inner Delegated methods to ReactiveUi.ReactiveList

        public IObservable<T> BeforeItemsAdded => _inner.BeforeItemsAdded;

        public IObservable<IMoveInfo<T>> BeforeItemsMoved => _inner.BeforeItemsMoved;

        public IObservable<T> BeforeItemsRemoved => _inner.BeforeItemsRemoved;

        public IObservable<NotifyCollectionChangedEventArgs> Changed => _inner.Changed;

        public bool ChangeTrackingEnabled
        {
            get => _inner.ChangeTrackingEnabled;
            set => _inner.ChangeTrackingEnabled = value;
        }

        public IObservable<NotifyCollectionChangedEventArgs> Changing => _inner.Changing;
        public int                                           Count    => _inner.Count;

        public IObservable<int> CountChanged => _inner.CountChanged;

        public IObservable<int> CountChanging => _inner.CountChanging;

        public bool IsEmpty => _inner.IsEmpty;

        public IObservable<bool> IsEmptyChanged => _inner.IsEmptyChanged;

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => _inner.ItemChanged;
        
        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanging => _inner.ItemChanging;
        
        public IObservable<T> ItemsAdded => _inner.ItemsAdded;
        
        public IObservable<IMoveInfo<T>> ItemsMoved => _inner.ItemsMoved;

        public IObservable<T> ItemsRemoved => _inner.ItemsRemoved;

        public IObservable<Unit> ShouldReset => _inner.ShouldReset;

        /// <summary>
        /// Handlers of this class's CollectionChanged; the inner list is subscribed only while this
        /// is non-null.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Hooks the inner event on the first handler and unhooks it when the last is
                // removed, so without handlers the inner list holds no delegate to this object.
                if (_collectionChanged == null)
                    _inner.CollectionChanged += _inner_CollectionChanged;

                _collectionChanged += value;
            }
            remove
            {
                _collectionChanged -= value;
                if (_collectionChanged == null)
                    _inner.CollectionChanged -= _inner_CollectionChanged;
            }
        }

        private void _inner_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-raises with this collection as sender, so handlers see the wrapper rather than
            // the inner list.
            _collectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanging
        {
            // Unlike CollectionChanged, handlers are attached to the inner list itself, with no
            // re-raising by this class.
            add => _inner.CollectionChanging += value;
            remove => _inner.CollectionChanging -= value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _inner.GetEnumerator();
        }

        /// <summary>
        /// Resets this instance by sending an <see cref="ShouldReset"/> call,
        /// which will cause subscribers to reset their bindings. This will not
        /// normally be called in user code, but rather, this is used for
        /// implementing higher level operations, such as sorting and filtering.
        /// </summary>
        public void Reset()
        {
            _inner.Reset();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _inner.GetEnumerator();
        }

        public bool Contains(T item)
        {
            return _inner.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _inner.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Always writable; the members below add and remove items on the inner list.
        /// </summary>
        public bool IsReadOnly => false;

        public void Add(T item)
        {
            _inner.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            _inner.AddRange(items);
        }

        public void Clear()
        {
            _inner.Clear();
        }

        public bool Remove(T item)
        {
            return _inner.Remove(item);
        }

        public T this[int index]
        {
            get => _inner[index];
            set => _inner[index] = value;
        }

        public int IndexOf(T item)
        {
            return _inner.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            _inner.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _inner.RemoveAt(index);
        }

        /// <summary>
        /// The non-generic IList and ICollection members cast the inner list and forward to it
        /// unchanged.
        /// </summary>
        bool IList.IsFixedSize => ((IList) _inner).IsFixedSize;

        bool ICollection.IsSynchronized => ((ICollection) _inner).IsSynchronized;

        object ICollection.SyncRoot => ((ICollection) _inner).SyncRoot;

        object IList.this[int index]
        {
            get => ((IList) _inner)[index];
            set => ((IList) _inner)[index] = value;
        }

        int IList.Add(object value)
        {
            return ((IList) _inner).Add(value);
        }

        bool IList.Contains(object value)
        {
            return ((IList) _inner).Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return ((IList) _inner).IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            ((IList) _inner).Insert(index, value);
        }

        void IList.Remove(object value)
        {
            ((IList) _inner).Remove(value);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection) _inner).CopyTo(array, index);
        }

        #endregion
    }
}
