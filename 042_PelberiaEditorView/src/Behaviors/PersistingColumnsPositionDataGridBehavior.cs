/*
 * Keeps a DataGrid's column order in line with settings stored under a key built from sport, grid
 * name, context identifier and placement. The order is reapplied on attach, after throttled
 * column-collection changes, after the user context loads and after the data context changes. Each
 * time, it tries a header-based config, then an index-based config of equal length, and otherwise
 * resets to collection order. On every path, category columns that are not persisted then take
 * their order from the playlist view's columns, and pinned category columns are placed last in
 * their fixed slots. When the user reorders a column, the data context is notified and the current
 * positions are written back under the same key.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View.Abstraction;

namespace Pelberia.Editor.View.Behaviors;

public class PersistingColumnsPositionDataGridBehavior : PersistingColumnsDataGridBehavior
{
    private static readonly string PersistencePrefix = Constants.Storage.ConfigurationGridColumns;

    /// <summary>Overrides the scheduler used when throttling column-collection changes.</summary>
    internal static IScheduler? ApplyRequestThrottleScheduler { get; set; }

    /// <summary>Overrides the throttle interval for column-collection changes.</summary>
    internal static TimeSpan ApplyRequestThrottleTimeout { get; set; } = TimeSpan.FromMilliseconds(50);

    /// <summary>
    /// Missing segments become "&lt;unknown&gt;". For example, sport Football, grid Main and no
    /// context give prefix.Football.Main.&lt;unknown&gt;.&lt;placement&gt;. Loading and storing use
    /// the key only when both sport and grid are set, but logging uses it in every case.
    /// </summary>
    private string PersistenceKey =>
        $"{PersistencePrefix}.{SportName ?? "<unknown>"}.{GridName ?? "<unknown>"}.{ContextIdentifier ?? "<unknown>"}." +
        $"{Placement}";

    protected override void OnAttached()
    {
        base.OnAttached();

        var d = AssociatedObject;
        if (d == null)
        {
            return;
        }

        // This scheduler can be replaced through ApplyRequestThrottleScheduler so the throttle
        // timing can be controlled.
        var throttleOn = ApplyRequestThrottleScheduler ?? Scheduler.Default;

        // Bursts of column additions and removals collapse into one reapply after
        // ApplyRequestThrottleTimeout of quiet (50 ms by default). Throttle emits on throttleOn,
        // so the result is moved back to the UI thread.
        Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(h => d.Columns.CollectionChanged += h, h => d.Columns.CollectionChanged -= h)
                  .Throttle(ApplyRequestThrottleTimeout, throttleOn)
                  .ObserveOnUI()
                  .Subscribe(_ =>
                  {
                      ApplyColumnsPositionFromConfigOrDefault();
                  })
                  .DisposeWith(Disposables);

        Observable.FromEventPattern<DataGridColumnEventArgs>(
                      h => d.ColumnReordered += h,
                      h => d.ColumnReordered -= h)
                  .ObserveOnUI()
                  .Subscribe(e => OnColumnReordered(e.EventArgs))
                  .DisposeWith(Disposables);

        // Runs once immediately, because columns already present at attach raise no
        // CollectionChanged.
        ApplyColumnsPositionFromConfigOrDefault();
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        Disposables?.Dispose();
    }

    protected override void OnUseContextLoaded()
    {
        ApplyColumnsPositionFromConfigOrDefault();
    }

    protected override void OnDataDataContextChanged()
    {
        ApplyColumnsPositionFromConfigOrDefault();
    }


    private void ApplyColumnsPositionFromConfigOrDefault()
    {
        var d = AssociatedObject;
        // With no columns there is nothing to position; the collection-change subscription calls
        // back once columns arrive.
        if (d == null || d.Columns.Count == 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(SportName) &&
            !string.IsNullOrEmpty(GridName) &&
            Settings!.TryGetValue(PersistenceKey, out ConfigurationGridColumns? config) &&
            config.Columns is { Length: > 0 })
        {
            // A config with any header entries is matched by header even if the column count
            // differs. Columns missing from the config keep their current index.
            if (TryApplyColumnsPositionByHeader(d, config))
            {
                ApplyUnpinnedCategoryColumnsFromPlaylistModelOrder(d);
                ApplyPinnedCategoryColumnPositions(d);
                Logger.Debug("Set columns positions for {PersistenceKey} from header config {ConfigurationGridColumns} ", PersistenceKey, config);
                return;
            }

            // In a positional config, entry i belongs to column i, so it is used only when the
            // counts match. Targets are set in ascending order. For example, display indexes
            // [2,0,1] set column 1 to 0, then column 2 to 1, then column 0 to 2.
            if (d.Columns.Count == config.Columns.Length)
            {
                Logger.Information("Applying columns position for {PersistenceKey}", PersistenceKey);
                d.Columns
                 .Select((column, index) => new { Column = column, ColumnConfig = config.Columns[index] })
                 .OrderBy(x => x.ColumnConfig.DisplayIndex)
                 .ToList()
                 .ForEach(x => TrySetColumnDisplayIndex(d, x.Column, x.ColumnConfig.DisplayIndex));

                ApplyUnpinnedCategoryColumnsFromPlaylistModelOrder(d);
                ApplyPinnedCategoryColumnPositions(d);
                Logger.Debug("Set columns positions for {PersistenceKey} from config {ConfigurationGridColumns} ", PersistenceKey, config);
                return;
            }
        }

        if (string.IsNullOrEmpty(SportName))
        {
            Logger.Warning("ApplyColumnsPositionFromConfigOrDefault - SportName not set");
        }

        if (string.IsNullOrEmpty(GridName))
        {
            Logger.Warning("ApplyColumnsPositionFromConfigOrDefault - GridName not set");
        }

        // By default, display order equals the order of the Columns collection.
        for (var displayIndex = 0; displayIndex < d.Columns.Count; displayIndex++)
        {
            d.Columns[displayIndex].DisplayIndex = displayIndex;
        }

        // The category passes run on the default path too, so model-driven and pinned columns are
        // placed the same way whichever path ran.
        ApplyUnpinnedCategoryColumnsFromPlaylistModelOrder(d);
        ApplyPinnedCategoryColumnPositions(d);
        Logger.Debug("Reset column positions for {PersistenceKey} to defaults", PersistenceKey);
    }

    /// <summary>
    /// Reports the moved column's header and new index to the data context first, then saves all
    /// positions. A column without a header still triggers the save.
    /// </summary>
    private void OnColumnReordered(DataGridColumnEventArgs eventArgs)
    {
        var header = eventArgs.Column?.Header;
        if (header != null)
        {
            if (AssociatedObject?.DataContext is
                IContextDependentGridColumnPositionPersistence playlistModelDependentColumnHeaderNameProvider)
            {
                playlistModelDependentColumnHeaderNameProvider.NotifyColumnReordered(
                    header.ToString()!,
                    eventArgs.Column.DisplayIndex);
            }
        }

        StoreColumnsPositionToConfig();
    }

    private static void ApplyUnpinnedCategoryColumnsFromPlaylistModelOrder(DataGrid associatedObject)
    {
        // User must not move category columns that stay model-driven. Apply playlist/PlaylistModel column order
        // by header instead of persisting user reorders. Pinned category columns keep configured display slots.
        if (associatedObject is not PlaylistGridView playlistGridView ||
            playlistGridView.PlaylistColumns is null)
        {
            return;
        }

        if (associatedObject.DataContext is not IContextDependentGridColumnPositionPersistence persistence)
        {
            return;
        }

        // Maps each non-empty playlist header to its first position, ignoring case under the
        // current culture. For example, headers [A, b, a] give A→0 and b→1.
        var orderByHeader = playlistGridView.PlaylistColumns
                                            .Select((column, index) => (Header: column.Header, Index: index))
                                            .Where(x => !string.IsNullOrEmpty(x.Header))
                                            .GroupBy(
                                                x => x.Header,
                                                StringComparer.CurrentCultureIgnoreCase)
                                            .ToDictionary(g => g.Key, g => g.First().Index,
                                                StringComparer.CurrentCultureIgnoreCase);

        var columnsToApply = new List<(DataGridColumn Column, int DisplayIndex)>();
        foreach (var column in associatedObject.Columns)
        {
            var header = column.Header?.ToString();
            if (string.IsNullOrEmpty(header))
            {
                continue;
            }

            // Persisted columns were already placed from config, and pinned ones are handled by
            // ApplyPinnedCategoryColumnPositions, so only the remaining model-driven columns are
            // reordered here.
            if (persistence.ShouldPersistColumnPosition(header) ||
                persistence.TryGetPinnedCategoryColumnDisplayIndex(header, out _))
            {
                continue;
            }

            // Grid columns with no matching playlist header keep their current position.
            if (!orderByHeader.TryGetValue(header, out var index))
            {
                continue;
            }

            columnsToApply.Add((column, index));
        }

        // The target is the column's index within PlaylistColumns. TrySetColumnDisplayIndex drops
        // it when it is at or beyond the grid's column count.
        foreach (var (column, orderIndex) in columnsToApply.OrderBy(x => x.DisplayIndex))
        {
            TrySetColumnDisplayIndex(associatedObject, column, orderIndex);
        }
    }

    private static void ApplyPinnedCategoryColumnPositions(DataGrid associatedObject)
    {
        if (associatedObject.DataContext is not
            IContextDependentGridColumnPositionPersistence persistence)
        {
            return;
        }

        var pinnedColumns = new List<(DataGridColumn Column, int DisplayIndex)>();
        foreach (var column in associatedObject.Columns)
        {
            var header = column.Header?.ToString();
            if (header is not null &&
                persistence.TryGetPinnedCategoryColumnDisplayIndex(header, out var pinnedDisplayIndex))
            {
                pinnedColumns.Add((column, pinnedDisplayIndex));
            }
        }

        // This pass runs after all the others so pinned columns end up in their configured slots
        // after any earlier moves. Slots are set in ascending order.
        foreach (var (column, displayIndex) in pinnedColumns.OrderBy(x => x.DisplayIndex).ToList())
        {
            TrySetColumnDisplayIndex(associatedObject, column, displayIndex);
        }
    }

    private static bool TryApplyColumnsPositionByHeader(DataGrid associatedObject, ConfigurationGridColumns config)
    {
        // Returns false for positional configs, where every header is null, so the caller can try
        // index matching instead.
        if (config.Columns!.All(c => c.Header is null))
        {
            return false;
        }

        // For duplicate headers, the first entry's index wins. Matching here is case-sensitive,
        // unlike the playlist lookup.
        var displayIndexByHeader = config.Columns.Where(c => c.Header is not null)
                                         .GroupBy(c => c.Header!)
                                         .ToDictionary(g => g.Key, g => g.First().DisplayIndex);

        var persistence = associatedObject.DataContext as IContextDependentGridColumnPositionPersistence;

        foreach (var column in associatedObject.Columns)
        {
            var header = column.Header?.ToString();
            if (header is not null && displayIndexByHeader.TryGetValue(header, out var displayIndex))
            {
                // Without a persistence-aware data context, every matched column is applied.
                // Otherwise, only the columns it allows to persist are applied.
                if (persistence is null || persistence.ShouldPersistColumnPosition(header))
                {
                    TrySetColumnDisplayIndex(associatedObject, column, displayIndex);
                }
            }
        }

        // Returns true even if no column matched, which skips the index-based and default
        // fallbacks in the caller.
        return true;
    }

    private static bool TrySetColumnDisplayIndex(DataGrid associatedObject, DataGridColumn column, int displayIndex)
    {
        var columnCount = associatedObject.Columns.Count;
        // Out-of-range targets are ignored and never reach the grid. For example, with 5 columns,
        // index 5 or -1 is skipped and the column stays where it is.
        if (columnCount == 0 || displayIndex < 0 || displayIndex >= columnCount)
        {
            return false;
        }

        column.DisplayIndex = displayIndex;
        return true;
    }

    private void StoreColumnsPositionToConfig()
    {
        var associatedObject = AssociatedObject;
        if (associatedObject == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(SportName) &&
            !string.IsNullOrEmpty(GridName) &&
            associatedObject.Columns.Count > 0)
        {
            Logger.Information("Storing column positions for {PersistenceKey}", PersistenceKey);
            var persistence = associatedObject.DataContext as IContextDependentGridColumnPositionPersistence;
            // Headerless columns are always stored, with a null Header. With a persistence-aware
            // data context, columns with headers are stored only if it allows them, so
            // model-driven category columns stay out of the config.
            var columns = associatedObject.Columns
                                          .Where(x => x.Header is not { } columnHeader || persistence is null ||
                                                 persistence.ShouldPersistColumnPosition(columnHeader.ToString()!))
                                          .Select(x => new ColumnConfig
                                          {
                                              Header = x.Header?.ToString(),
                                              DisplayIndex = x.DisplayIndex
                                          })
                                          .ToArray();

            ConfigurationGridColumns config = new ConfigurationGridColumns
            {
                Columns = columns
            };

            // Replaces the whole entry for this key. When any stored column has a header, the next
            // load takes the header path.
            Settings!.Set(PersistenceKey, config);
            Logger.Debug("Stored column positions for {PersistenceKey} to config {ConfigurationGridColumns}",
                         PersistenceKey, config);
        }
        else
        {
            if (string.IsNullOrEmpty(SportName))
            {
                Logger.Warning("StoreColumnsPositionToConfig - SportName not set");
            }

            if (string.IsNullOrEmpty(GridName))
            {
                Logger.Warning("StoreColumnsPositionToConfig - GridName not set");
            }

            Logger.Warning("Column positions not stored for {PersistenceKey}", PersistenceKey);
        }
    }
}
