/*
 * Keeps a DataGrid's column visibility in sync with a settings store, under a key built from
 * sport, grid, context and placement. Every trigger pushes into one subject: attaching, a
 * DataContext change, a column collection change, a Placement change and the base class's two
 * hooks. That subject is throttled and observed on the UI thread, so a burst of triggers applies
 * the configuration once. Applying reads the stored columns and hands each visibility to the
 * DataContext's IContextDependentGridColumnVisibilityPersistence, falling back to per-column
 * defaults. In the other direction, an IsVisible change on any hooked column writes the whole
 * grid's visibility back, unless the change came from applying.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls;
using Serilog;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Themes.Avalonia.Controls;
using ReactiveUI;

// ReSharper disable once CheckNamespace - Avalonia uses this namespace for behaviors

namespace Pelberia.Editor.View.Behaviors
{
    public class PersistingColumnsVisibilityDataGridBehavior : PersistingColumnsDataGridBehavior
    {
        /// <summary>
        /// Shared first segment of every key; PersistenceKey appends the remaining parts.
        /// </summary>
        private static readonly string PersistencePrefix = $"{Constants.Storage.ConfigurationGridVisibilityColumns}";

        /// <summary>
        /// Internal and settable so the quiet period and scheduler can be swapped, e.g. for a
        /// virtual-time scheduler; a null scheduler falls back to Scheduler.Default. Both are read
        /// once in OnAttached, so changes affect only behaviors attached afterwards.
        /// </summary>
        internal static TimeSpan ApplyRequestThrottleTimeout { get; set; } = TimeSpan.FromMilliseconds(50);
        internal static IScheduler? ApplyRequestThrottleScheduler { get; set; } = null;

        /// <summary>
        /// True only while InternalUpdateColumnVisibility runs; StoreColumnsVisibilityToConfig
        /// returns early while it is set.
        /// </summary>
        private bool _isUpdating = false;

        /// <summary>
        /// Example: SportName "Soccer", GridName "Events" and no ContextIdentifier give
        /// "&lt;prefix&gt;.Soccer.Events.&lt;unknown&gt;.&lt;Placement&gt;". Missing parts still
        /// yield a key, but loading and storing refuse it when SportName or GridName is empty.
        /// </summary>
        private string PersistenceKey =>
            $"{PersistencePrefix}.{SportName ?? "<unknown>"}.{GridName ?? "<unknown>"}.{ContextIdentifier ?? "<unknown>"}.{Placement}";

        /// <summary>
        /// Updates the column visibility while preventing infinite loop via ColumnOnPropertyChanged
        /// </summary>
        private void InternalUpdateColumnVisibility(IContextDependentGridColumnVisibilityPersistence target, DataGridColumn column, bool isVisible)
        {
            // The finally resets the flag even if SetColumnVisibility throws; a flag left set
            // would make every later user toggle skip storage.
            try
            {
                _isUpdating = true;
                // The target identifies the column by its header text; a null header passes null.
                target.SetColumnVisibility(column.Header?.ToString(), isVisible);
            }
            finally
            {
                _isUpdating = false;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            var associatedObject = AssociatedObject;

            if (associatedObject == null)
                return;

            // Throttle emits only after ApplyRequestThrottleTimeout of silence: three requests 10
            // ms apart yield one apply 50 ms after the last. ObserveOnUI comes after the throttle,
            // which emits on its scheduler rather than necessarily on the UI thread.
            _applyRequests.Throttle(ApplyRequestThrottleTimeout, ApplyRequestThrottleScheduler ?? Scheduler.Default).ObserveOnUI()
                .Subscribe(_ =>
                {
                    ApplyColumnsVisibilityFromConfigOrDefault();
                }).DisposeWith(Disposables);

            // Wenn der DataContext geändert wird, dann müssen die Sichtbarkeiten erneut angewendet werden.
            Observable.FromEventPattern(h => associatedObject.DataContextChanged += h, h => associatedObject.DataContextChanged -= h)
                .Subscribe(_ =>
                {
                    // Unhooking every tracked column before rehooking the current ones keeps each
                    // column subscribed once, whatever changed.
                    _hookedColumns.ForEach(s => s.PropertyChanged -= ColumnOnPropertyChanged);
                    _hookedColumns.Clear();

                    foreach (var hookedColumn in associatedObject.Columns)
                    {
                        hookedColumn.PropertyChanged += ColumnOnPropertyChanged;
                        _hookedColumns.Add(hookedColumn);
                    }

                    // Queues a request rather than applying directly, so it merges with other
                    // triggers in the throttle.
                    _applyRequests.OnNext(Unit.Default);
                }).DisposeWith(Disposables);

            // WhenAnyValue also emits the current Placement on subscription, so this queues a
            // request right away; each change yields a different PersistenceKey.
            this.WhenAnyValue(x => x.Placement)
                .Subscribe(_ =>
                {
                    _applyRequests.OnNext(Unit.Default);
                }).DisposeWith(Disposables);

            // Same rehook as for DataContext changes: removed columns lose the handler and added
            // ones gain it before the configuration is reapplied.
            Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(h => associatedObject.Columns.CollectionChanged += h, h => associatedObject.Columns.CollectionChanged -= h)
                .Subscribe(_ =>
                {
                    _hookedColumns.ForEach(s => s.PropertyChanged -= ColumnOnPropertyChanged);
                    _hookedColumns.Clear();

                    foreach (var hookedColumn in associatedObject.Columns)
                    {
                        hookedColumn.PropertyChanged += ColumnOnPropertyChanged;
                        _hookedColumns.Add(hookedColumn);
                    }

                    _applyRequests.OnNext(Unit.Default);
                }).DisposeWith(Disposables);

            // Add listener for all columns
            foreach (var hookedColumn in _hookedColumns)
            {
                // Clearing first keeps the initial hook-up from subscribing a column twice.
                hookedColumn.PropertyChanged -= ColumnOnPropertyChanged!;
            }
            _hookedColumns.Clear();

            foreach (var hookedColumn in associatedObject.Columns)
            {
                hookedColumn.PropertyChanged += ColumnOnPropertyChanged;
                _hookedColumns.Add(hookedColumn);
            }
            // Queues the first apply; it runs only after the throttle period.
            _applyRequests.OnNext(Unit.Default);
        }

        /// <summary>
        /// Every IsVisible change on a hooked column, whatever its source, ends in
        /// StoreColumnsVisibilityToConfig, which drops the ones made while applying.
        /// </summary>
        private void ColumnOnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            // Ignore all other properties changes than IsVisible
            if (e.Property.Name != nameof(DataGridColumn.IsVisible))
                return;

            StoreColumnsVisibilityToConfig();
        }

        /// <summary>
        /// Unhooks the columns and disposes the subscriptions registered with Disposables, so no
        /// queued apply runs after detaching.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            foreach (var hookedColumn in _hookedColumns)
            {
                hookedColumn.PropertyChanged -= ColumnOnPropertyChanged!;
            }
            _hookedColumns.Clear();

            Disposables?.Dispose();
        }

        /// <summary>
        /// Both base-class hooks only queue a request; the throttle merges them with the triggers
        /// from OnAttached.
        /// </summary>
        protected override void OnUseContextLoaded()
        {
            _applyRequests.OnNext(Unit.Default);
        }

        protected override void OnDataDataContextChanged()
        {
            _applyRequests.OnNext(Unit.Default);
        }

        private readonly List<DataGridColumn> _hookedColumns = new();
        private readonly Subject<Unit> _applyRequests = new();

        /// <summary>
        /// Does nothing until the grid has columns and its DataContext implements the persistence
        /// interface; a later trigger retries.
        /// </summary>
        private void ApplyColumnsVisibilityFromConfigOrDefault()
        {
            if (!TryGetAssociatedObjectWithColumns(out var associatedObject))
                return;

            var gridColumnsVisibilityPersistence = associatedObject.DataContext as IContextDependentGridColumnVisibilityPersistence;

            if (gridColumnsVisibilityPersistence == null)
                return;

            ApplyConfiguredOrDefaultColumnsVisibility(associatedObject, gridColumnsVisibilityPersistence);
        }

        private bool TryGetAssociatedObjectWithColumns(out DataGrid? associatedObject)
        {
            associatedObject = null;
            var candidate = AssociatedObject;

            // An empty column set counts as nothing to apply; a later Columns change queues the
            // request again.
            if (candidate == null || candidate.Columns.Count == 0)
                return false;

            associatedObject = candidate;
            return true;
        }

        private void ApplyConfiguredOrDefaultColumnsVisibility(
            DataGrid associatedObject,
            IContextDependentGridColumnVisibilityPersistence gridColumnsVisibilityPersistence)
        {
            // A usable stored configuration wins; otherwise every column is reset to its default.
            if (TryGetVisibilityConfiguration(associatedObject, out var config))
            {
                ApplyColumnsVisibilityFromConfig(gridColumnsVisibilityPersistence, associatedObject.Columns, config);
                Logger.Debug("Set columns visibilities for {PersistenceKey} from config {ConfigurationGridColumns}", PersistenceKey, config);
                return;
            }

            // Without SportName or GridName no configuration can be looked up, so the warnings
            // explain why defaults follow.
            if (string.IsNullOrEmpty(SportName) || string.IsNullOrEmpty(GridName))
            {
                if (string.IsNullOrEmpty(SportName))
                    Logger.Warning("ApplyColumnsPositionFromConfigOrDefault - SportName not set");

                if (string.IsNullOrEmpty(GridName))
                    Logger.Warning("ApplyColumnsPositionFromConfigOrDefault - GridName not set");
            }

            ApplyDefaultColumnsVisibility(gridColumnsVisibilityPersistence, associatedObject.Columns);
            Logger.Debug("Reset column visibilities for {PersistenceKey} to defaults", PersistenceKey);
        }

        private bool TryGetVisibilityConfiguration(DataGrid associatedObject, out ConfigurationGridColumns? config)
        {
            config = null;

            if (string.IsNullOrEmpty(SportName) || string.IsNullOrEmpty(GridName))
                return false;

            // A missing entry, null columns or an empty array all count as no configuration.
            if (!Settings.TryGetValue(PersistenceKey, out config) || config?.Columns is not { Length: > 0 })
                return false;

            // Counts must match: 5 stored entries on a 6-column grid return false, and defaults
            // are used.
            if (associatedObject.Columns.Count == config.Columns.Length)
                return true;

            // special handling for playlistgridview
            return associatedObject is PlaylistGridView && config.Columns.Any(c => c.Header is not null);
        }

        private void ApplyColumnsVisibilityFromConfig(
            IContextDependentGridColumnVisibilityPersistence gridColumnsVisibilityPersistence,
            IEnumerable<DataGridColumn> columns,
            ConfigurationGridColumns config)
        {
            Logger.Information("Applying columns visibilities for {PersistenceKey}", PersistenceKey);

            foreach (var column in columns)
            {
                // Columns without a matching header fall back to their default and are logged, so
                // a partial configuration still sets every column.
                var columnConfig = GetColumnConfig(config, column);
                if (columnConfig != null)
                {
                    InternalUpdateColumnVisibility(gridColumnsVisibilityPersistence, column, columnConfig.IsVisible);
                }
                else
                {
                    Logger.Warning("Column {ColumnHeader} not found in config {ConfigurationGridColumns}", column.Header, config);
                    InternalUpdateColumnVisibility(gridColumnsVisibilityPersistence, column, GetDefaultColumnVisibility(column));
                }
            }
        }

        private void ApplyDefaultColumnsVisibility(
            IContextDependentGridColumnVisibilityPersistence gridColumnsVisibilityPersistence,
            IEnumerable<DataGridColumn> columns)
        {
            foreach (var column in columns)
            {
                InternalUpdateColumnVisibility(gridColumnsVisibilityPersistence, column, GetDefaultColumnVisibility(column));
            }
        }

        private static ColumnConfig? GetColumnConfig(ConfigurationGridColumns config, DataGridColumn column)
        {
            // The static Equals compares headers by their own Equals, so string headers match by
            // value; with several equal headers the first entry wins.
            return config.Columns.FirstOrDefault(y => Equals(y.Header, column.Header));
        }

        private static bool GetDefaultColumnVisibility(DataGridColumn column)
        {
            // Only GridViewDataColumnBase columns carry a default; any other column defaults to
            // visible.
            return (column as GridViewDataColumnBase)?.IsVisibleDefaultValue ?? true;
        }

        private void StoreColumnsVisibilityToConfig()
        {
            // Set while stored values are being applied, so writing them straight back is skipped.
            if (_isUpdating)
                return;

            var associatedObject = AssociatedObject;

            if (associatedObject == null)
                return;

            if (!string.IsNullOrEmpty(SportName) && !string.IsNullOrEmpty(GridName) && associatedObject.Columns.Count > 0)
            {
                Logger.Information("Storing column visibilities for {PersistenceKey}", PersistenceKey);
                // Stores every column, not just the changed one, in Columns order, with the header
                // as the match key for later loads.
                var configs = associatedObject.Columns.Select(x => new ColumnConfig
                {
                    Header = x.Header,
                    IsVisible = x.IsVisible,
                }).ToArray();
                ConfigurationGridColumns config = new ConfigurationGridColumns { Columns = configs };

                Settings.Set(PersistenceKey, config);
                Logger.Debug("Stored column visibilities for {PersistenceKey} to config {ConfigurationGridColumns}", PersistenceKey, config);
                return;
            }

            // Reached when SportName or GridName is empty or the grid has no columns; an empty
            // column set gets only the final warning.
            if (string.IsNullOrEmpty(SportName))
            {
                Logger.Warning("StoreColumnsVisibilityToConfig - SportName not set");
            }

            if (string.IsNullOrEmpty(GridName))
            {
                Logger.Warning("StoreColumnsVisibilityToConfig - GridName not set");
            }

            Logger.Warning("Column visibilities not stored for {PersistenceKey}", PersistenceKey);
        }
    }
}
