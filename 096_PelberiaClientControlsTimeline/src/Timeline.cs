/*
 * Builds the main timeline control as a grid of 4 columns by 7 rows. Header bands fill rows 0 to
 * 3, row 4 is a border line, row 5 holds the content and row 6 is a closing border.
 * CanHaveSegments decides which band goes into which header row. HasScoreLine changes the row
 * heights, so the layout is redefined and the new HeaderHeight is written back to the view model.
 * Mouse moves and leaves reach the mouse-position overlay before base handling.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline.Bands;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Controls.Timeline.Views.Special;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Services;
namespace Pelberia.Client.Controls.Timeline;
public class Timeline : BaseTimeline<TimelineViewModel>
{
    public Timeline(TimelineViewModel dataContext, INativeHost host) : base(dataContext, host)
    {
        dataContext.HeaderHeight = HeaderHeight;
        // Zero is read as unset. The default extra space is the name column's default width minus
        // its minimum, so column 1 starts at the default width.
        if (dataContext.HeaderExtraHorizontalSpace == 0)
        {
            dataContext.HeaderExtraHorizontalSpace = (ushort)(Style.Sizing.Composition.NameColumnDefaultWidth - Style.Sizing.Composition.NameColumnMinWidth);
        }
        DataContext.WhenAnyValue(_ => _.Timing.ScaledDuration).Subscribe(a =>
        {
            // Views in column 2 are laid out against the scaled duration, so they need a fresh
            // layout whenever it changes.
            foreach (var item in Positions.Where(x => x.Column == 2))
            {
                item.View.InvalidateLayout();
            }
        }).DisposeWith(Disposables);
        _ = DataContext.WhenAnyValue(_ => _.HasScoreLine).Subscribe(a =>
        {
            DefineLayout();
            DataContext.HeaderHeight = HeaderHeight;
            InvalidateLayout();
        }).DisposeWith(Disposables);
    }
    /// <summary>
    /// Sums the heights of rows 0 to 4, the same values DefineLayout gives those rows.
    /// </summary>
    public override float HeaderHeight => HeaderClockBarHeight +
                                          HeaderBandHeight +
                                          HeaderSegmentOrIntervalHeight +
                                          HeaderScoreOrSegmentHeight +
                                          HeaderBorderHeight;
    private float HeaderClockBarHeight => Style.Sizing.Header.ClockBarHeight;
    private float HeaderBandHeight => Style.Sizing.Header.BandHeight + 3;
    /// <summary>
    /// With segments, row 2 holds the ClockBand and takes the clock-bar height. Otherwise it holds
    /// the IntervalsBand.
    /// </summary>
    private float HeaderSegmentOrIntervalHeight => DataContext.CanHaveSegments ? Style.Sizing.Header.ClockBarHeight : Style.Sizing.Header.IntervalsBandHeight;
    /// <summary>
    /// Without a score line, row 3 holds intervals when segments exist and otherwise collapses to
    /// 0. With a score line it takes the band height.
    /// </summary>
    private float HeaderScoreOrSegmentHeight => !DataContext.HasScoreLine ? DataContext.CanHaveSegments ? Style.Sizing.Header.IntervalsBandHeight : 0 : Style.Sizing.Header.BandHeight;
    private float HeaderBorderHeight => 1f;  
    private float EndContentBorderHeight => 1f;
    protected override void DefineLayout()
    {
        // Columns 0 and 3 are 1-point borders, column 1 holds the duration display, and star-sized
        // column 2 carries the time-scaled bands.
        ColumnDefinitions = [Definition.Points(1),
                            Definition.Points(Style.Sizing.Composition.TimeIndicatorMinColumnWidth + DataContext.HeaderExtraHorizontalSpace),
                            Definition.Stars(),
                            Definition.Points(1)];
        RowDefinitions = [Definition.Points(HeaderClockBarHeight),
                          Definition.Points(HeaderBandHeight),
                          Definition.Points(HeaderSegmentOrIntervalHeight),
                          Definition.Points(HeaderScoreOrSegmentHeight),
                          Definition.Points(HeaderBorderHeight),
                          Definition.Stars(),
                          Definition.Points(EndContentBorderHeight)];
        ColumnSpacing = 0;
        RowSpacing = 0;
    }
    protected override void DefineViews()
    {
        // Cleared first so repeated calls do not stack duplicate views. AddView takes column, row,
        // then optional column and row spans.
        ClearViews();
        AddView(new DurationDisplay(DataContext, NativeHost), 1, 1, 1, 2);
        var mediaBufferBand = new MediaBufferBand(DataContext)
        {
            ZIndex = 20
        };
        // Covers only the content row of column 2, with ZIndex 20.
        AddView(mediaBufferBand, 2, 5);
        SegmentsBand? segmentsBand = null;
        if (DataContext.CanHaveSegments)
        {
            segmentsBand = new SegmentsBand(DataContext, NativeHost);
            // With segments: segments in rows 0 to 1, clock in row 2, intervals in row 3. Without:
            // clock in row 0, intervals in row 2, score in row 3.
            AddView(segmentsBand, 2, 0, 1, 2);
            AddView(new ClockBand(DataContext), 2, 2);
            AddView(new IntervalsBand(DataContext), 2, 3);
        }
        else
        {
            AddView(new ScoreBand(DataContext.Timing.ScaledDuration, DataContext), 2, 3);
            AddView(new ClockBand(DataContext), 2, 0);
            AddView(new IntervalsBand(DataContext), 2, 2);
        }
        _mousePositionView = new MousePositionView();
        // Kept in a field so mouse moves and leaves can be forwarded to it.
        AddView(_mousePositionView, 2, 0, 1, 2);
        var standardTimeBand = new TimeBand(DataContext, NativeHost);
        // This one TimeBand instance is shared with the segments and bookmarks bands.
        AddView(standardTimeBand, 2, 1);
        if (segmentsBand is not null)
        {
            segmentsBand.TimeBand = standardTimeBand;
        }
        if (DataContext.CanHaveBookmarks)
        {
            var bookmarksBand = new BookmarksBand(DataContext);
            AddView(bookmarksBand, 2, 1);
            bookmarksBand.TimeBand = standardTimeBand;
        }
        // Fills border row 4 across columns 1 and 2 with the grid-line colour.
        AddView(new Box { Fill = new ColorBrush(TimelineStyles.GridLinesColor) }, 1, 4, 2, 1);
        AddView(new Box { Fill = new ColorBrush(TimelineStyles.MainBackground) }, 1, 5, 2, 1);
        var contentBand = new ContentBand(DataContext, NativeHost, SelectionManager);
        // The maximum ZIndex puts the group handles above every other view. They read the first
        // clips row's incident views through the content band.
        var incidentIterationHandles = new IncidentGroupHandlesView(
                    contentBand.GetFirstClipsRowIncidentViews,
                    DataContext,
                    contentBand,
                    SelectionManager,
                    NativeHost)
        { ZIndex = uint.MaxValue };
        AddView(incidentIterationHandles, 1, 5, 2, 1);
        AddView(contentBand, 1, 5, 2, 1);
        AddView(new RowDropFeedbackView(contentBand.RowDragData)
        {
            Fill = TimelineStyles.DropIndicatorBrush
        }, 1, 5, 2, 1);
        AddView(new TicklineView(DataContext), 2, 2, 1, 2);
        AddView(new ScopedTicklineView(DataContext), 2, 5);
        // Applies the new positions at once using the current frame.
        Layout(LayoutFrame);
    }
	public override void MouseMove(MouseEventData eventData) 
    { 
        _mousePositionView?.MouseMove(eventData);
        base.MouseMove(eventData);
    }
    public override void MouseLeave(MouseEventData eventData) 
    {
        _mousePositionView?.MouseLeave(eventData);
        base.MouseLeave(eventData);
    }
    private MousePositionView? _mousePositionView;
}
