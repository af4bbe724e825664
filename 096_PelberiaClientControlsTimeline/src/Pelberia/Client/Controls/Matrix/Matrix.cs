/*
 * Shows a matrix as a grid with a column-header strip, a row-title column and a content area, and
 * hosts a columns band and a content band in it. When there are no rows or no columns, those bands
 * are hidden and a centred empty-state message is shown instead. The constructor ties view-model
 * changes to the layout, to panel visibility and to the message text. All subscriptions are
 * disposed with Disposables.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Client.Controls.Matrix.Bands;
using Pelberia.Client.Controls.Matrix.Views;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Services;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Matrix;

public class Matrix : BaseTimeline<MatrixViewModel>
{
    private View _emptyView;
    private MultilineLabel _emptyLabel;

    public Matrix(MatrixViewModel dataContext, INativeHost host) : base(dataContext, host)
    {
        // Zero counts as unset and is replaced by the difference between the default and minimum
        // name-column widths; the RowTitle column below adds this value to its minimum width.
        if (dataContext.HeaderExtraHorizontalSpace == 0)
            dataContext.HeaderExtraHorizontalSpace = (ushort)(Sizing.Composition.NameColumnDefaultWidth - Sizing.Composition.NameColumnMinWidth);

        // WhenAnyValue also emits the current value on subscription, so the header height and
        // layout are set once during construction.
        DataContext.WhenAnyValue(_ => _.HeaderExtraVerticalSpace)
            .Subscribe(_ =>
            {
                DataContext.HeaderHeight = HeaderHeight;
                DefineLayout();
                InvalidateLayout();
            })
            .DisposeWith(Disposables);

        // A burst of row or column collection changes yields a single refresh once 200 ms pass
        // without another change. IsLoading changes are not throttled. Because Throttle emits on a
        // timer scheduler, ObserveOn moves the callback to the main thread before any view is
        // touched.
        Observable.Merge(
                Observable.Merge(
                        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                handler => DataContext.Rows.CollectionChanged += handler,
                                handler => DataContext.Rows.CollectionChanged -= handler),
                        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                handler => DataContext.Columns.CollectionChanged += handler,
                                handler => DataContext.Columns.CollectionChanged -= handler))
                    .Select(_ => true)
                    .Throttle(TimeSpan.FromMilliseconds(200)),
                DataContext.WhenAnyValue(x => x.IsLoading).Select(_ => true))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ => OnDataChanged())
            .DisposeWith(Disposables);

        DataContext.WhenAnyValue(x => x.IsFilterActive)
            .Subscribe(_ => UpdateEmptyLabelText())
            .DisposeWith(Disposables);
    }

    public override float HeaderHeight => DataContext.MatrixHeaderHeight;

    protected override void DefineLayout()
    {
        // Column indexes used by AddView in DefineViews: 0 LeftBorder, 1 RowTitle, 2
        // SplitterPadding, 3 Content, 4 RightBorder.
        ColumnDefinitions =
        [
            Definition.Points(1, "LeftBorder"),
            // The row titles' width as the rows lay out their header (RowView, by the timeline's Style).
            Definition.Points(Timeline.Style.Sizing.Composition.MatrixHeaderMinColumnWidth + DataContext.HeaderExtraHorizontalSpace, "RowTitle"),
            Definition.Points(Timeline.Style.Sizing.Composition.SplitterColumnWidth, "SplitterPadding"),
            Definition.Stars(1, "Content"),
            Definition.Points(1, "RightBorder"),
        ];

        // Row indexes: 0 Columns header, 1 Space, 2 TopBorder, 3 Content, 4 BottomBorder.
        RowDefinitions =
        [
            Definition.Points(HeaderHeight, "Columns"),
            Definition.Points(1, "Space"),
            Definition.Points(1, "TopBorder"),
            Definition.Stars(1, "Content"),
            Definition.Points(1, "BottomBorder")
        ];
        ColumnSpacing = 0;
        RowSpacing = 0;
    }

    /// <summary>
    /// The view is created lazily, and creating it also sets _emptyLabel. Until then,
    /// UpdateEmptyLabelText does nothing.
    /// </summary>
    protected View EmptyView
    {
        get
        {
            if (_emptyView == null)
                _emptyView = GetEmptyView();
            return _emptyView;
        }
    }

    protected override void DefineViews()
    {
        // Views are cleared first so that a repeated call does not stack duplicate bands.
        ClearViews();

        AddView(new Box { Fill = new ColorBrush(TimelineStyles.GridLinesColor) }, 1, 2, 3, 1);
        AddView(new Box { Fill = new ColorBrush(TimelineStyles.MainBackground) }, 1, 3, 2, 1);

        AddView(new ColumnsBand(DataContext, NativeHost, SelectionManager), 3, 0, 1, 4);

        AddView(new MatrixContentBand(DataContext, NativeHost, SelectionManager), 1, 3, 4, 1);
        AddView(EmptyView, 0, 0, 4, 4);

        Layout(LayoutFrame);
        // Sets the initial visibility of the bands and the empty view for the current data.
        OnDataChanged();
    }

    public override bool KeyDown(HotKey keyPressed)
    {
        // Plus activates the first selected column and marks the key as handled. Without a
        // selection, the key falls through to the base handling.
        if (keyPressed.Key == Key.NumPadPlus || keyPressed.Key == Key.Plus)
        {
            var selectedColumn = DataContext.SelectedColumns.FirstOrDefault();
            if (selectedColumn != null)
            {
                DataContext.ActivatedColumn = selectedColumn;
                return true;
            }
        }

        return base.KeyDown(keyPressed);
    }

    private View GetEmptyView()
    {
        _emptyLabel = new MultilineLabel
        {
            HorizontalAlignment = Alignment.Center,
            VerticalAlignment = Alignment.Center,
            ForegroundBrush = Label.DefaultForegroundBrush,
            TextSize = 14,
            Text = DataContext.EmptyStateText,
            TextWrapping = TextWrapping.Wrap,
        };

        var emptyLabelContainer = new Padding
        {
            Margin = new Margin(10),
            Child = _emptyLabel
        };

        // The view starts hidden; OnDataChanged decides when it is shown.
        emptyLabelContainer.Hidden = true;
        return emptyLabelContainer;
    }

    private void UpdateEmptyLabelText()
    {
        if (_emptyLabel != null)
        {
            _emptyLabel.Text = DataContext.EmptyStateText;
        }
    }

    private void OnDataChanged()
    {
        // Rendering stays suspended until the method returns, so the visibility changes are
        // applied together.
        using var _ = SuspendRendering();

        // Both collections must be non-empty. For example, 5 rows and 0 columns give false.
        var showMatrix = DataContext.Rows.Any() && DataContext.Columns.Any();

        UpdateEmptyLabelText();

        // Box children, the grid line and the background, stay visible in every case; only the
        // other children are toggled.
        Children
            .Except(new[] { EmptyView })
            .Where(v => v is not Box)
            .ForEach(v => v.Hidden = !showMatrix);
        // While loading, the message stays hidden, so an empty matrix shows nothing rather than
        // the empty-state text.
        EmptyView.Hidden = DataContext.IsLoading || showMatrix;
        InvalidateLayout();
    }

    public override object GetDataItemHit(MouseEventData clickData)
    {
        var item = base.GetDataItemHit(clickData);

        // If the base hit test finds nothing, the hit falls back to the reclined column header
        // inside the columns band. The first element of its mouse-over column tuple is returned,
        // or null when there is no header or column.
        if (item == null
            && GetHitView(clickData.Location, out var _) is ColumnsBand columnsBand
            && columnsBand.Children.OfType<ReclinedMatrixColumnsView>().FirstOrDefault() is { } reclinedTopHeaderView)
        {
            var columnViewModel = reclinedTopHeaderView?.GetMouseOverColumn(clickData.Location);
            item = columnViewModel?.Item1;
        }

        return item;
    }
}
