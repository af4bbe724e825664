using ReactiveUI;
using Serilog;
using SkiaSharp;
using Pelberia.Client.Skia.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Timeline.Styles;

namespace Pelberia.Client.Controls.Timeline {
	
	/// <summary>
	/// Scroll offsets are zero or negative: 0 shows the start of the content and -HorizontalMaximum
	/// or -VerticalMaximum shows its end.
	/// </summary>
	public class TimelineScrollViewModel : ViewModelWithSubscriptions, IScrollableContext, IScrollContext {
		
		public double HorizontalOffset {
			get => _horizontalOffset;

			set {
				// Need to no allow going positive. The zero boundary only really applies where the content HorizontalMaximum > viewportWidth.
				// Otherwise you can get a situation where the positive boundary is 
				// altered mid-scroll due to simultaneous view port adjustment. I found this when the total bottom scroll bar covered the control boundary.
				var max = NeedHorizontal ? HorizontalMaximum : 0;
				// Any positive value maps to 0 and negative values stop at -max. When no scroll
				// bar is needed, max is 0, so every value becomes 0.
				var offset = value < 0 ? Math.Max((-1 * max), value) : 0;
				
				this.RaiseAndSetIfChanged(ref _horizontalOffset, offset, nameof(HorizontalOffset));
				
				// Records whether the view is pinned to the right end, so a later rescale can keep
				// it there through DownscaleOffsets.
				_retainedMaxHorizontalViewPort = _horizontalOffset.NearEqualTo(-HorizontalMaximum);
			}
		}
		
		public double HorizontalViewPort {
			get {
				// Auto Scale - Don't have scroll
				if (_host.Timing.ScaleMode == ScaleMode.AutoScale) {
					return 0;
				}

				// Formula for Diagonal Proportion e.g. 50/150=0.33
				var viewport = Math.Max(0, HorizontalContentWidth / (1 - HorizontalContentWidth / _host.Timing.ScaledDuration));

				// A zero ScaledDuration makes the ratio infinite, and a total equal to the width
				// divides by zero. Both cases report no viewport.
				if (double.IsNaN(viewport) || double.IsInfinity(viewport)) {
					return 0;
				}

				return viewport;
			}
		}

		public double HorizontalMaximum => _host.Timing.ScaledDuration - HorizontalContentWidth;

		// Change rate of 5% of the scrollable range
		public double HorizontalSmallChange => HorizontalMaximum > 0 ? HorizontalMaximum / 20 : 0;

		// Change rate of 10% of the scrollable range
		public double HorizontalLargeChange => HorizontalMaximum > 0 ? HorizontalMaximum / MillisecondsPerPixelMinimum : 0;

		public double VerticalOffset {
			get => _verticalOffset;
			set {
				var max = NeedVertical ? VerticalMaximum : 0;
				var offset = value < 0 ? Math.Max((-1 * max), value) : 0;
				this.RaiseAndSetIfChanged(ref _verticalOffset, offset, nameof(VerticalOffset));
			}
		}

		public double VerticalMaximum => ContentTotalHeight - VerticalContentHeight;

		// Requested change rate of height of 1 row
		public double VerticalSmallChange => Style.Sizing.Content.RowHeight + Style.Sizing.Content.RowSpacing;

		// Change rate of 10% of the scrollable range
		public double VerticalLargeChange => Math.Abs(VerticalMaximum / MillisecondsPerPixelMinimum);

		/// <summary>
		/// At least 1 so that the viewport ratios never divide by zero.
		/// </summary>
		public double VerticalContentHeight => Math.Max(1f, Size.Height - (NeedHorizontal ? Style.Sizing.Scroll.ScrollBarHeight : 0));

		public double HorizontalContentWidth => Math.Max(1f, Size.Width - (NeedVertical ? Style.Sizing.Scroll.ScrollBarWidth : 0));

		public double ContentTotalHeight => _host.VisibleRowsCount * (Style.Sizing.Content.RowHeight + Style.Sizing.Content.RowSpacing);

		public double VerticalViewPort {
			get {
				// Formula for Diagonal Proportion e.g. 50/150=0.33
				var viewport = Math.Max(0, VerticalContentHeight / (1 - VerticalContentHeight / ContentTotalHeight));

				if (double.IsNaN(viewport) || double.IsInfinity(viewport)) {
					return 0;
				}

				return viewport;
			}
		}

		public bool NeedVertical { get; private set; }

		public bool NeedHorizontal { get; private set; }

		public const double MillisecondsPerPixelMinimum = 10;

		public double ScaleMin {
			get => _scaleMin;
			set {
				this.RaiseAndSetIfChanged(ref _scaleMin, value);
			}
		}

		public double ScaleMax {
			get => _scaleMax;
			set {
				this.RaiseAndSetIfChanged(ref _scaleMax, value);
			}
		}

		internal double ScaleLength => ScaleMax - ScaleMin;

		public event Action<ScrollEventArgs> Scrolled;
		
		private double _scaleMax = 0.6;
		private double _horizontalOffset;
		private double _verticalOffset;

		private const double ScaleTolerance = 0.0000001;

		private readonly BaseTimelineViewModel _host;
		private double _scaleMin;
		private bool _retainedMaxHorizontalViewPort;

		public (TimeSpan From, TimeSpan To) GetCurrentViewTimeRange() {
			// Before the width or duration is known, the whole game is treated as visible.
			if (HorizontalViewPort.NearEqualTo(0)) {
				//Not enough data yet
				return (TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(_host.Timing.Duration));
			}

			//Calculate the viewpovrt interval
			var proportion = _host.Timing.Duration / _host.Timing.ScaledDuration;
			// The offset is negative, so negating it gives the scaled start. For example, offset
			// -200 with Duration 60000 and ScaledDuration 6000 gives a start at 2000 ms.
			var timeFrom = -_horizontalOffset * proportion;
			var wholeViewTimeInterval = HorizontalContentWidth * proportion;
			var timeTo = timeFrom + wholeViewTimeInterval;
			return (TimeSpan.FromMilliseconds(timeFrom), TimeSpan.FromMilliseconds(timeTo));
		}

		private SKRect _size;

		/// <summary>
		/// This is the size of the control in which the pitchview is placed, and therefore necessary for the virtualizing code
		/// see e.g. SKPitchView
		/// </summary>
		public SKRect Size {
			get => _size;
			set {
				if (_size.Equals(value)) {
					return;
				}

				// Captured before the assignment, because the old width is lost once _size is set.
				var hasWidthChanged = !_size.Width.Equals(value.Width);

				this.RaiseAndSetIfChanged(ref _size, value);

				// Scroll bar visibility changes the content width and height, so it must be worked
				// out before the offsets are clamped and before the dependent properties are
				// raised.
				RecalculateScrollVisibility();
				DownscaleOffsets();

				//Also update the scrollbar sizes.
				this.RaisePropertyChanged(nameof(HorizontalViewPort));
				this.RaisePropertyChanged(nameof(VerticalViewPort));

				this.RaisePropertyChanged(nameof(HorizontalMaximum));
				this.RaisePropertyChanged(nameof(VerticalMaximum));

				//Also update the scroll display
				this.RaisePropertyChanged(nameof(HorizontalContentWidth));
				this.RaisePropertyChanged(nameof(VerticalContentHeight));

				//Also update the scroll bar responsiveness buttons, which are pretty much equal to container size.				
				this.RaisePropertyChanged(nameof(HorizontalSmallChange));
				this.RaisePropertyChanged(nameof(HorizontalLargeChange));

				this.RaisePropertyChanged(nameof(VerticalSmallChange));
				this.RaisePropertyChanged(nameof(VerticalLargeChange));
				
				this.RaisePropertyChanged(nameof(NeedVertical));

				if (_host.Timing.ScaleMode == ScaleMode.AutoScale) {
					_host.ScaleToFit();
				}
				// Determine scale boundaries
				else if (hasWidthChanged && _size.Width > 0) {
					// Change of NeedVertical affects available Width, and so will affect the ScaleMin/Max. 
					UpdateScaleMinMax();
					_host.Timing.ScaleToFactor();
				}

				this.RaisePropertyChanged(nameof(NeedHorizontal));
			}
		}

		public TimelineScrollViewModel(BaseTimelineViewModel host, ISchedulerProvider schedulerProvider) : base() {
			_host = host;

			_host.Timing
				.WhenAnyValue(_ => _.Scale, _ => _.ScaledDuration)
				.Subscribe(tuple => {
					// A zero ScaledDuration means there is no timing data yet, and the ratios
					// would be meaningless.
					if (tuple.Item2 == 0) {
						return;
					}

					RecalculateScrollVisibility();					
					// Keeps the view pinned to the right end when it was there before the zoom or
					// length changed.
					DownscaleOffsets(_retainedMaxHorizontalViewPort);
					
					this.RaisePropertyChanged(nameof(HorizontalMaximum));
					this.RaisePropertyChanged(nameof(HorizontalOffset));
					this.RaisePropertyChanged(nameof(HorizontalViewPort));
					
					this.RaisePropertyChanged(nameof(HorizontalSmallChange));
					this.RaisePropertyChanged(nameof(HorizontalLargeChange));

					this.RaisePropertyChanged(nameof(NeedHorizontal));
					this.RaisePropertyChanged(nameof(VerticalViewPort));
					this.RaisePropertyChanged(nameof(VerticalContentHeight));
					this.RaisePropertyChanged(nameof(VerticalMaximum));
				})
				.DisposeWith(Disposables);

			_host.Timing
				.WhenAnyValue(_ => _.Duration)
				.Subscribe(d => {
					if (d != 0) {
						UpdateScaleMinMax();
					}
				})
				.DisposeWith(Disposables);

			// Observe any change in row collection or it's children collections
			_host.Rows
				.AggregateBuffer()
				.Throttle(TimeSpan.FromMilliseconds(33), schedulerProvider.TaskPool)
				.ObserveOn(schedulerProvider.MainThread)
				.Select(args => Unit.Default)
				.Merge(Observable.FromEvent<RowCollapsedOrHiddenChangedEventArgs>(
							h => _host.RowCollapsedOrHiddenChanged += h,
							h => _host.RowCollapsedOrHiddenChanged -= h
						)
						.Select(a => Unit.Default)
				)
				.Subscribe(a => {
					RecalculateScrollVisibility();					
					DownscaleOffsets(_retainedMaxHorizontalViewPort);
					
					this.RaisePropertyChanged(nameof(VerticalViewPort));
					this.RaisePropertyChanged(nameof(VerticalContentHeight));
					this.RaisePropertyChanged(nameof(VerticalMaximum));
					this.RaisePropertyChanged(nameof(VerticalSmallChange));
					this.RaisePropertyChanged(nameof(VerticalLargeChange));

					this.RaisePropertyChanged(nameof(NeedVertical));
				})
				.DisposeWith(Disposables);
		}

		public void ScrollTo(double? horizontalOffset = null, double? verticalOffset = null) {
			// Wrong input validation
			if (horizontalOffset == null && verticalOffset == null) {
				return;
			}
			
			// The event reports the requested delta as old minus new, computed before the setter
			// clamps the value.
			var scrollAmountH = horizontalOffset != null ? HorizontalOffset - (double)horizontalOffset : 0;
			var scrollAmountV = verticalOffset != null ? VerticalOffset - (double)verticalOffset : 0;

			if (horizontalOffset != null) {
				HorizontalOffset = (double)horizontalOffset;
			}
			
			if (verticalOffset != null) {
				VerticalOffset = (double)verticalOffset;
			}

			Scrolled?.Invoke(new ScrollEventArgs(scrollAmountH, scrollAmountV));
		}

		private void UpdateScaleMinMax() {
			using var timingLock = _host.TimingLock.EnterScope();

			// Detects whether the current scale sits at the minimum (fit to width) so it can be
			// kept there after the limits move.
			var autoScale = _host.Timing.Scale.NearEqualTo(ScaleMin, ScaleTolerance);
			var scaleMin = GetScaleMin();
			var scaleMax = GetScaleMax(scaleMin);

			try {
				// Step by step setup of Scale min/max values to avoid Slider exception 
				// (previous validation exception for cases when Min/Max boundaries changes have influenced current ScaleMin/Max.
				ScaleMin = 0;
				ScaleMax = scaleMax;
				ScaleMin = scaleMin;

				// Try to keep the Auto Calc Scale after screen resize.
				if (autoScale) {
					_host.Timing.SetMinScale();
				}
			}
			catch (TargetInvocationException) {
				Log.Error("Invalid Scale value: {scaleMin} {scaleMax}", scaleMin, scaleMax);
			}
		}

		private double GetScaleMin() {
			// Avoid scale change with adding player/tactics. 
			if (_host.Timing.ScaleMode == ScaleMode.Fixed) {
				return 1;
			}

			// A zero Duration would divide by zero, so the minimum is 0. Otherwise the minimum
			// is the fit-to-width scale.
			if (_host.Timing.Duration.NearEqualTo(0)) {
				return 0;
			}

			// The scale in pixels per millisecond that fits the whole duration into the content
			// width.
			var r = HorizontalContentWidth / _host.Timing.Duration;

			return r;
		}

		private double GetScaleMax(double scaleMin) {
			var rangeMin = 0.01;

			if (_host.Timing.ScaleMode == ScaleMode.Fixed) {
				return scaleMin + rangeMin;
			}

			if (_host.Timing.ScaleMode == ScaleMode.AutoScale) {
				return double.MaxValue;
			}

			// The duration shown at 10 ms per pixel across the width. Longer games allow a maximum
			// scale of at least 0.1.
			var training = HorizontalContentWidth * MillisecondsPerPixelMinimum;

			var max = Math.Max(_host.Timing.Duration > training ? 0.1 : 0, scaleMin + rangeMin);

			return max;
		}

		internal void ScrollToRows(IEnumerable<RowViewModel> rows) {
			if (rows.IsEmpty()) {
				return;
			}

			// Only the deepest level among the requested rows is used as a target.
			var maxLevel = rows.Max(r => r.Level);

			// This is the index of the last row inside the view
			var lastVisibleRowIndex = _host.VSrollStartingRow + Math.Max(0, GetVisibleRowsCount() - 1);

			var rowsInformation = rows
				// eliminate the lower levels
				.Where(r => maxLevel == r.Level)
				// sort by index
				.OrderBy(r => r.Index)
				// give to the row its visible index
				.Select(r => new {
					RowIndex = GetRowIndexInVisibleRows(r),
					Row = r
				})
				.Distinct(k => k.RowIndex)
				.ToDictionary(k => k.RowIndex, r => r.Row);

			var visibleIndexes = rowsInformation
				.Keys;

			// if the tools are visible than do nothing
			if (visibleIndexes.Any(i => _host.VSrollStartingRow <= i && i <= lastVisibleRowIndex)) {
				return;
			}

			// some tools are not visible -> select one			
			var index = visibleIndexes.FirstOrDefault(i => _host.VSrollStartingRow > i || i > lastVisibleRowIndex);

			// we are sure that the key is there, since it was in the values list and only the keys will be selected
			var row = rowsInformation[index];

			if (!row.IsVisible) {
				// A hidden row has no position of its own, so the nearest visible ancestor is
				// scrolled to instead. This can be null if no ancestor is visible.
				row = GetFirstVisibleParentRow(row);
			}

			index = GetRowIndexInVisibleRows(row);

			ScrollToRow(index);
		}

		public RowViewModel GetFirstVisibleParentRow(RowViewModel row) {
			if (row == null)
				return null;

			var parent = _host.GetParentRow(row);

			if (parent?.IsVisible == true)
				return parent;

			// Recurses up the parent chain and stops with null when the chain ends.
			return GetFirstVisibleParentRow(parent);
		}

		private int GetRowIndexInVisibleRows(RowViewModel row)
			=> _host.Rows.TakeWhile(r => r != row).Count(r => r.IsVisible);

		internal void ScrollToRow(int rowIndex) {
			var visibleRows = GetVisibleRowsCount();

			// Case 1: the row index is to the above of the visible ones
			if (rowIndex < _host.VSrollStartingRow) {
				// Puts the row at the top of the view.
				VerticalOffset = -(rowIndex) * VerticalSmallChange;
			} else if (rowIndex >= _host.VSrollStartingRow + visibleRows - 1) {
				// Case 2: the row index is to the bellow of the visible ones
				var rowsThatCanFitInTheView = Math.Floor(VerticalContentHeight / VerticalSmallChange);
				var visibleItems = rowIndex - (rowsThatCanFitInTheView - 1);
				// delta is the partial-row leftover below the last whole row. Adding it aligns the
				// target row with the bottom edge instead of the top of a row grid.
				var delta = VerticalContentHeight - rowsThatCanFitInTheView * VerticalSmallChange;
				VerticalOffset = -visibleItems * VerticalSmallChange + delta;
			}
		}

		internal void ScrollToExpandedSubRow(int expandedRowIndex, int rowsCount) {
			var visibleRows = GetVisibleRowsCount();
			var lastRowIndex = expandedRowIndex + rowsCount;

			// Case 1: the row index is to the above of the visible one
			if (lastRowIndex < _host.VSrollStartingRow) {
				VerticalOffset = -(lastRowIndex) * VerticalSmallChange;
			}

			if (lastRowIndex >= _host.VSrollStartingRow + visibleRows - 1) {
				// Case 2: the row index is to the bellow of the visible one
				var rowsThatCanFitInTheView = Math.Floor(VerticalContentHeight / VerticalSmallChange);
				
				//If we have 18 items in viewport, and 17 items in subrows - because the scroll takes 1 row space
				//   we don't shift the viewport. The last item is visible without additional shift
				if (rowsThatCanFitInTheView - 1 <= rowsCount) {
					VerticalOffset = (-expandedRowIndex + 1) * VerticalSmallChange;
				}
				else {
					var visibleItems = lastRowIndex - (rowsThatCanFitInTheView - 1);
					var delta = VerticalContentHeight - rowsThatCanFitInTheView * VerticalSmallChange;
					VerticalOffset = -visibleItems * VerticalSmallChange + delta;
				}
			}
		}

		private int GetVisibleRowsCount() {
			double visibleDelta;
			// A partially scrolled top row takes away space, so only the remaining height counts
			// towards whole rows.
			var offset = Math.Abs(VerticalOffset % VerticalSmallChange);
			if (offset > 0) {
				visibleDelta = VerticalContentHeight - (VerticalSmallChange - offset);
			}
			else {
				visibleDelta = VerticalContentHeight;
			}

			visibleDelta -= visibleDelta % VerticalSmallChange;

			return Convert.ToInt32(Math.Floor(visibleDelta / VerticalSmallChange));
		}

		private void DownscaleOffsets(bool retainMaxHorizontal = false) {
			if (retainMaxHorizontal) {
				HorizontalOffset = -HorizontalMaximum;
			}
			else {
				// Need to prevent present scroll position inside the left boundary.
				HorizontalOffset = Math.Max(HorizontalOffset, -HorizontalMaximum);
			}

			VerticalOffset = Math.Max(VerticalOffset, -VerticalMaximum);

			// Unlike the setter, offset 0 is not treated as pinned, so content that grows from
			// fitting does not jump to its end.
			_retainedMaxHorizontalViewPort = _horizontalOffset.NearEqualTo(-HorizontalMaximum) && !_horizontalOffset.NearEqualTo(0);
		}

		private void RecalculateScrollVisibility() {
			var previousNeedVertical = NeedVertical;
			// The first pass ignores the horizontal bar. A needed horizontal bar shrinks the
			// height and may require a vertical bar after all.
			NeedVertical = Math.Truncate(ContentTotalHeight) > Size.Height;
			NeedHorizontal = Math.Truncate(_host.Timing.ScaledDuration) > Math.Truncate(HorizontalContentWidth);

			if (NeedHorizontal) {
				//When the horizontal scroll appears, it may create a need for vertical scroll as well
				NeedVertical = Math.Truncate(ContentTotalHeight) > Math.Truncate(VerticalContentHeight);
			}

			// Vertical bar visibility changes the content width, which changes the scale limits.
			// The null checks cover calls made while the host is still being built.
			if (previousNeedVertical != NeedVertical && _host.Timing != null && _host.Scroll != null) {
				UpdateScaleMinMax();
			}
		}
	}

	public class ScrollEventArgs : EventArgs {
		public double HorizontalOffset { get; }
		public double VerticalOffset { get; }

		public ScrollEventArgs(double horizontalOffset = 0, double verticalOffset = 0) {
			HorizontalOffset = horizontalOffset;
			VerticalOffset = verticalOffset;
		}
	}
}
