/*
 * Draws one timeline row as a single-row grid: fixed-width header cells (optional row number,
 * name, splitter, optional clip count) followed by a star-sized incidents column with one view per
 * incident. The constructor lays out the columns, creates each cell's views, then subscribes to
 * timing, header width, focus and row state. Selection, hover, fill and focus changes only trigger
 * a redraw. Incident collection changes add or remove incident views and relayout under the layout
 * lock. Two subclasses override the brush methods, adding selection colouring and then hover
 * colouring on top of the base brushes.
 */
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Client.Skia.Extensions;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Client.Controls.Timeline.Styles;
using Pelberia.Client.Controls.Timeline.Views;
using Pelberia.Client.Controls.Timeline.Views.Special;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Client.Skia.Layout.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Controls.Timeline;

internal class RowView : Grid, IVScrollable
{
	private const string RowNumberColumnName = "RowNumber";
	private const string NameColumnName = "Name";
	private const string SplitterColumnName = "Splitter";
	private const string ClipsCountColumnName = "ClipsCount";
	private const string IncidentsColumnName = "Incidents";

	protected readonly BaseTimelineViewModel _context;
	private double _vScrollOffset = 0;

	private const int NumberColumnIndex = 0;

	/// <summary>
	/// Each index is recomputed by name from the current definitions, so positions shift with the
	/// optional columns: with the number column off, Name is 0 and Splitter is 1.
	/// </summary>
	private int NameColumnIndex => GetColumnDefinitions().IndexOf(c => c.Name == NameColumnName);
	public int SplitterColumnIndex => GetColumnDefinitions().IndexOf(c => c.Name == SplitterColumnName);
	private int CountColumnIndex => GetColumnDefinitions().IndexOf(c => c.Name == ClipsCountColumnName);
	public int IncidentsColumnIndex => GetColumnDefinitions().IndexOf(c => c.Name == IncidentsColumnName);
	/// <summary>
	/// Counts every column but the incidents one: 3 with both optional columns off, 5 with both on.
	/// </summary>
	private int HeaderColumnsCount => GetColumnDefinitions().Count(c => c.Name != IncidentsColumnName);

	protected INativeHost Host { get; }
	protected ColorBrush FadingFillBrush { get; }
	public RowViewModel DataContext { get; }

	internal bool IsVisible => DataContext.IsVisible;

	/// <summary>
	/// Sums the header column widths plus one spacing between each pair. For example, widths 30,
	/// 120 and 4 with spacing 1 give 154 + 2 = 156. This relies on the incidents column coming last
	/// in GetColumnDefinitions.
	/// </summary>
	public double HeaderWidth =>
		ColumnDefinitions.Take(HeaderColumnsCount)
			.Sum(r => r.Size) + ColumnSpacing * (HeaderColumnsCount - 1);

	/// <summary>
	/// The stored vertical scroll offset is added here, so scrolling moves the row without a
	/// relayout. Without a parent, the base origin is the empty rect's location.
	/// </summary>
	protected override SKRect GetAbsoluteFrame()
	{
		SKRect parentAbsoluteFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;
		return SKRect.Create(
			parentAbsoluteFrame.Location + LayoutFrame.Location + new SKPoint(0, Convert.ToSingle(_vScrollOffset)),
			new SKSize(LayoutFrame.Size.Width, LayoutFrame.Size.Height)
		);
	}

	/// <summary>
	/// The row lays out its header and incident cells as it is built, and follows the timeline's
	/// scale, position and header width, the host's focus and its row's selection, hover and incidents.
	/// </summary>
	public RowView(BaseTimelineViewModel context, RowViewModel dataContext, INativeHost host)
	{
		_context = context;
		DataContext = dataContext;
		Host = host;

		// DefineLayout must run before DefineViews, because views are placed by column indexes
		// looked up from the definitions.
		DefineLayout();
		DefineViews();

		_context.Timing.WhenAnyValue(t => t.Scale).Subscribe(OnScaleChanged).DisposeWith(Disposables);
		_context.Timing.WhenAnyValue(t => t.Position).Subscribe(OnPositionChanged).DisposeWith(Disposables);
		// Skip(1) drops the value WhenAnyValue emits on subscribe, since DefineLayout has already
		// used it.
		_context.WhenAnyValue(c => c.HeaderExtraHorizontalSpace).Skip(1).Subscribe(OnHeaderSizeChanged).DisposeWith(Disposables);
		Host.WhenAnyValue(h => h.IsKeyboardFocusWithin).Subscribe(OnKeyboardFocusChanged).DisposeWith(Disposables);
		DataContext.WhenAnyValue(r => r.IsSelected).Subscribe(OnIsSelectedChanged).DisposeWith(Disposables);
		DataContext.WhenAnyValue(r => r.IsMouseOver).Subscribe(OnIsMouseOverChanged).DisposeWith(Disposables);
		DataContext.WhenAnyValue(r => r.FillVariant).Subscribe(OnFillVariantChanged).DisposeWith(Disposables);
		// Collection changes arrive as a list of change args, handled together with a single
		// relayout per list.
		DataContext.Incidents.AggregateBuffer().Subscribe(OnIncidentsCollectionChanged).DisposeWith(Disposables);
	}

	private void DefineLayout()
	{
		Borders = BorderSides.None;
		LinesBrush = new ColorBrush(TimelineStyles.GridLinesColor);
		ColumnSpacing = 1;

		RowDefinitions =
		[
			Definition.Points(Style.Sizing.Content.RowHeight)
		];

		// GetColumnDefinitions is a lazy iterator that reads the current flags and header space,
		// so the result is copied into a fixed collection here.
		ColumnDefinitions = [.. GetColumnDefinitions()];
	}

	private void DefineViews()
	{
		var foregroundProxy = new BrushProxy(GetForegroundForRow);
		var numberForegroundBrush = new BrushProxy(GetForegroundForNumber);
		var numberBackgroundBrush = new BrushProxy(GetFillForNumber);

		using (SuspendRendering())
		{
			Enumerable.Range(0, ColumnDefinitions.Count())
				.ForEach(c =>
				{
					// Only header cells are hoverable. shouldFillRespondToMouse is false only for
					// the last (incidents) column, so its background keeps the plain fill in the
					// subclasses.
					var columnIsHoverable = c < HeaderColumnsCount;
					var shouldFillRespondToMouse = c < ColumnDefinitions.Count() - 1;
					// One background box per column at ZIndex 1, under the cell content at ZIndex
					// 2; the splitter's box is not clickable.
					var background = new TrackableBox
					{
						Fill = _context.ShowRowNumberColumn && c == NumberColumnIndex
							? numberBackgroundBrush
							: new BrushProxy(() => GetFillForCell(shouldFillRespondToMouse)),
						IsHidden = IsTrackBoxHidden,
						IsHoverable = columnIsHoverable,
						IsClickable = c != SplitterColumnIndex,
						ZIndex = 1
					};
					AddView(background, c, 0);
				});

			// Numbers Column
			if (_context.ShowRowNumberColumn)
			{
				var numberLabel = new Label
				{
					TextSize = 10,
					ForegroundBrush = numberForegroundBrush,
					Typeface = TimelineStyles.MainTypeface,
					TextTemplate = () => $"{DataContext.Index}",
					HorizontalAlignment = Alignment.Center
				};

				AddView(new RowNumberLabel(DataContext, _context, numberLabel, Host)
				{
					Margin = new Margin(0),
					ZIndex = 2
				}, NumberColumnIndex, 0);
			}

			// Name Column
			var titleLabel = new Label()
			{
				TextSize = 10,
				ForegroundBrush = new BrushProxy(GetTitleForegroundForRow),
				Typeface = GetTitleTypeface(),
				TextTemplate = () => DataContext.Title ?? "",
			};

			var hotkeyLabel = new Label
			{
				TextSize = 9,
				ForegroundBrush = new BrushProxy(GetTitleHotkeyForegroundForRow),
				Typeface = GetTitleTypeface(),
				TextTemplate = () => _context.ShowHotkey && !string.IsNullOrEmpty(DataContext.Hotkey) ? DataContext.Hotkey + " " : string.Empty,
				HorizontalAlignment = Alignment.Center
			};
			AddView(new RowTitleLabel(DataContext, _context, titleLabel, hotkeyLabel)
			{
				ZIndex = 2
			}, NameColumnIndex, 0);

			// Splitter Column
			AddView(new GridSplitterView(Host, GridSplitterView.ResizeMode.Horizontal), SplitterColumnIndex, 0);

			// Count Column
			if (_context.ShowClipsCountColumn)
			{
				AddView(new Label
				{
					TextSize = 10,
					ForegroundBrush = foregroundProxy,
					Typeface = TimelineStyles.MainTypeface,
					TextTemplate = () => $"{DataContext.TotalCount}",
					HorizontalAlignment = Alignment.Center,
					ZIndex = 2
				}, CountColumnIndex, 0);
			}

			// Incidents Column
			foreach (var incident in DataContext.Incidents)
			{
				// Null entries get no view. Each other incident gets the current scale and, if
				// live, its duration up to the current position before its view is built.
				if (incident is null)
				{
					continue;
				}

				incident.Scale = _context.Timing.Scale;
				if (incident.IsLive)
				{
					incident.UpdateLiveDuration(_context.Timing.Position);
				}

				AddView(CreateIncidentView(incident, _context.IncidentBorders), IncidentsColumnIndex, 0);
			}
		}
	}

	private void OnIncidentsCollectionChanged(IList<NotifyCollectionChangedEventArgs> args)
	{
		using var l = SuspendRendering();
		// Children are changed and laid out under the same lock that OnHeaderSizeChanged uses.
		lock (SyncLayoutChildren)
		{
			foreach (var a in args)
			{
				switch (a.Action)
				{
					case NotifyCollectionChangedAction.Add:
						foreach (var item in a.NewItems.OfType<IncidentViewModel>())
						{
							item.Scale = _context.Timing.Scale;
							if (item.IsLive)
							{
								item.UpdateLiveDuration(_context.Timing.Position);
							}

							// An incident that already has a view, matched by Data, is not given a
							// second one.
							var existingView = Children.OfType<IncidentView>().FirstOrDefault(a => a.Data == item);
							if (existingView == null)
							{
								var incidentView = CreateIncidentView(item, _context.IncidentBorders);
								// New views take the current horizontal scroll offset so they line
								// up with the views already shown.
								incidentView.ScrollHorizontallyByOffset(_context.Scroll.HorizontalOffset);
								AddView(incidentView, IncidentsColumnIndex, 0);
							}
						}

						break;
					// Only Add and Remove are handled; any other action leaves the views
					// unchanged.
					case NotifyCollectionChangedAction.Remove:
						foreach (var item in a.OldItems.OfType<IncidentViewModel>())
						{
							var incidentView = Children.OfType<IncidentView>().FirstOrDefault(a => a.Data == item);
							if (incidentView is not null)
							{
								RemoveView(incidentView);
							}
						}

						break;
				}
			}

			// One relayout after the whole batch, not one per change.
			LayoutChildren(LayoutFrame);
		}
	}

	/// <summary>
	/// Grown by 1 on each side to match the 1-point stroke margin used in Render.
	/// </summary>
	protected override SKRect GetRenderClipBounds()
	{
		var r = AbsoluteFrame;
		r.Inflate(1, 1);
		return r;
	}

	public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
	{
		// disable rendering if row is not visible
		if (!DataContext.IsVisible)
		{
			return;
		}

		float stroke = 1f;
		var absoluteFrame = AbsoluteFrame;
		absoluteFrame.Inflate(stroke, stroke);

		if (canvas.QuickReject(absoluteFrame))
		{
			return;
		}
		SKRect parentAbsoluteFrame = Parent?.AbsoluteFrame ?? SKRect.Empty;
		// A row scrolled completely above the parent's top edge is not drawn.
		if (AbsoluteFrame.Bottom + stroke <= parentAbsoluteFrame.Top)
		{
			return;
		}

		// A row partly above the parent's top is clipped to start at that edge. For example, with
		// parent top 100, row top 90 and height 24, the clip starts at 100 with height 14. After
		// inflating, top and left are reset so the clip still starts exactly at the parent's
		// top-left.
		if (AbsoluteFrame.Top < parentAbsoluteFrame.Top)
		{
			canvas.Save();
			var rect = SKRect.Create(parentAbsoluteFrame.Left, parentAbsoluteFrame.Top, AbsoluteFrame.Width, AbsoluteFrame.Height - (parentAbsoluteFrame.Top - AbsoluteFrame.Top));
			rect.Inflate(stroke, stroke);
			rect.Top = parentAbsoluteFrame.Top;
			rect.Left = parentAbsoluteFrame.Left;
			canvas.ClipRect(rect, SKClipOperation.Intersect);
		}

		base.Render(canvas, info, layerType);

		if (AbsoluteFrame.Top < parentAbsoluteFrame.Top)
		{
			canvas.Restore();
		}
	}

	/// <summary>
	/// Columns come in the order number, name, splitter, count, incidents. Incidents is always last
	/// and is the only star-sized column. The name width is its minimum plus
	/// HeaderExtraHorizontalSpace.
	/// </summary>
	private IEnumerable<Definition> GetColumnDefinitions()
	{
		if (_context.ShowRowNumberColumn)
		{
			yield return Definition.Points(
					Style.Sizing.Composition.NumberColumnWidth,
					RowNumberColumnName
				);
		}

		yield return Definition.Points(
				Style.Sizing.Composition.NameColumnMinWidth + _context.HeaderExtraHorizontalSpace,
				NameColumnName
			);

		yield return Definition.Points(
				Style.Sizing.Composition.SplitterColumnWidth,
				SplitterColumnName
			);

		if (_context.ShowClipsCountColumn)
		{
			yield return Definition.Points(
					Style.Sizing.Composition.CountColumnWidth,
					ClipsCountColumnName
				);
		}

		yield return Definition.Stars(1, IncidentsColumnName);
	}


	/// <summary>
	/// The base fill ignores the mouse flag and depends only on the fill variant: Dark or the
	/// default.
	/// </summary>
	protected virtual IBrush GetFillForCell(bool shouldRespondToMouse)
	{
		return DataContext.FillVariant switch
		{
			RowFillVariant.Dark => TimelineStyles.ActiveRowDarkPaint,
			_ => TimelineStyles.ActiveRowPaint
		};
	}

	protected virtual IBrush GetForegroundForRow() => TimelineStyles.ActiveForeground;
	protected virtual IBrush GetTitleForegroundForRow() => GetForegroundForRow();
	protected virtual IBrush GetTitleHotkeyForegroundForRow() => new ColorBrush(SKColors.White);

	protected virtual IBrush GetFillForNumber() => GetFillForCell(true);
	protected virtual IBrush GetForegroundForNumber() => GetForegroundForRow();
	protected virtual bool IsTrackBoxHidden() => false;
	/// <summary>
	/// Both flags give bold italic. The typeface is read once when the title label is built.
	/// </summary>
	private SKTypeface GetTitleTypeface() => DataContext is { IsTitleBold: true, IsTitleItalic: true } ? TimelineStyles.MainTypefaceBoldItalic :
												DataContext.IsTitleBold ? TimelineStyles.MainTypefaceBold :
												DataContext.IsTitleItalic ? TimelineStyles.MainTypefaceItalic :
												TimelineStyles.MainTypeface;

	/// <summary>
	/// Resetting the absolute frame makes GetAbsoluteFrame reapply the new offset.
	/// </summary>
	public void ScrollVerticallyByOffset(double offset)
	{
		_vScrollOffset = offset;
		ResetAbsoluteFrame();
	}

	protected virtual IncidentView CreateIncidentView(IncidentViewModel dataContext, BorderSides borders)
	{
		return new IncidentView(dataContext, borders, Host, _context);
	}

	private void OnScaleChanged(double scale)
	{
		InvalidateLayout();
	}

	/// <summary>
	/// On every position change, each live incident extends its duration to the current timing
	/// position.
	/// </summary>
	private void OnPositionChanged(double position)
	{
		DataContext.Incidents
			.Where(i => i.IsLive)
			.ForEach(i => i.UpdateLiveDuration(_context.Timing.Position));
	}

	private void OnHeaderSizeChanged(ushort value)
	{
		using var l = SuspendRendering();
		lock (SyncLayoutChildren)
		{
			DefineLayout();
			LayoutChildren(LayoutFrame);
		}
	}

	/// <summary>
	/// Focus only changes the colours of a selected row, so unselected rows skip the redraw.
	/// </summary>
	private void OnKeyboardFocusChanged(bool isFocused)
	{
		if (DataContext.IsSelected)
		{
			Invalidate();
		}
	}

	private void OnIsSelectedChanged(bool isSelected)
	{
		Invalidate();
	}

	private void OnIsMouseOverChanged(bool isMouseOver)
	{
		Invalidate();
	}

	private void OnFillVariantChanged(RowFillVariant fillVariant)
	{
		Invalidate();
	}
}

internal class SelectableRowView(BaseTimelineViewModel context, RowViewModel dataContext, INativeHost host) : RowView(context, dataContext, host)
{
	/// <summary>
	/// A selected, mouse-responsive cell is hovered-selected, inactive-selected when the host lacks
	/// keyboard focus, or selected. Otherwise it uses the base fill.
	/// </summary>
	protected override IBrush GetFillForCell(bool shouldRespondToMouse)
	{
		return DataContext.IsSelected && shouldRespondToMouse ?
			DataContext.IsMouseOver ? TimelineStyles.HoveredSelectedRowPaint :
			!Host.IsKeyboardFocusWithin ? TimelineStyles.InactiveSelectedRowPaint : TimelineStyles.SelectedRowPaint
			: base.GetFillForCell(false);
	}

	/// <summary>
	/// A selected row's text uses the inactive colour while the host lacks keyboard focus.
	/// </summary>
	protected override IBrush GetForegroundForRow()
	{
		return DataContext.IsSelected ?
			!Host.IsKeyboardFocusWithin ? TimelineStyles.InactiveSelectedRowForeground : TimelineStyles.SelectedForeground
			: base.GetForegroundForRow();
	}

	/// <summary>
	/// The number cell always responds to the mouse, so there is no mouse-flag check here, unlike
	/// GetFillForCell.
	/// </summary>
	protected override IBrush GetFillForNumber()
	{
		return DataContext.IsSelected ?
			DataContext.IsMouseOver ? TimelineStyles.HoveredSelectedRowPaint :
			!Host.IsKeyboardFocusWithin ? TimelineStyles.NumberInactiveSelectionBackground : TimelineStyles.NumberSelectedBackground
			: base.GetFillForNumber();
	}

	protected override IBrush GetForegroundForNumber()
	{
		return DataContext.IsSelected ?
			!Host.IsKeyboardFocusWithin ? TimelineStyles.NumberInactiveSelectionForeground : TimelineStyles.NumberSelectedForeground
			: base.GetForegroundForNumber();
	}
}

internal class HoverableRowView(BaseTimelineViewModel context, RowViewModel dataContext, INativeHost host) : SelectableRowView(context, dataContext, host)
{
	/// <summary>
	/// Hover takes precedence over selection. A hovered, selected cell gets
	/// HoveredSelectedRowPaint; a cell not hovered, or the incidents cell, falls through to the
	/// selection logic.
	/// </summary>
	protected override IBrush GetFillForCell(bool shouldRespondToMouse)
	{
		return DataContext.IsMouseOver && shouldRespondToMouse ?
			!DataContext.IsSelected ? TimelineStyles.HoveredRowPaint : TimelineStyles.HoveredSelectedRowPaint
			: base.GetFillForCell(shouldRespondToMouse);
	}

	protected override IBrush GetForegroundForRow()
	{
		return DataContext.IsMouseOver ? TimelineStyles.HoveredForeground : base.GetForegroundForRow();
	}

	/// <summary>
	/// A TitleColor that parses and sits on a plain ColorBrush fill is adjusted by 40 to contrast
	/// with that fill. An empty or unparsable colour, or any other fill, keeps the default title
	/// foreground.
	/// </summary>
	protected override IBrush GetTitleForegroundForRow()
	{
		return string.IsNullOrEmpty(DataContext.TitleColor) ? base.GetTitleForegroundForRow()
			: SKColor.TryParse(DataContext.TitleColor, out var titleColor)
			  && GetFillForCell(true) is ColorBrush fillBrush
				? new ColorBrush(titleColor.MakeContrastedTo(fillBrush.FillColor, 40f))
				: base.GetTitleForegroundForRow();
	}

	/// <summary>
	/// Mirrors GetFillForCell for the number cell, but an unselected hovered number uses its own
	/// background.
	/// </summary>
	protected override IBrush GetFillForNumber()
	{
		return DataContext.IsMouseOver ?
			!DataContext.IsSelected ? TimelineStyles.NumberHoveredBackground : TimelineStyles.HoveredSelectedRowPaint
			: base.GetFillForNumber();
	}

	protected override IBrush GetForegroundForNumber()
	{
		return DataContext.IsMouseOver ? TimelineStyles.NumberHoveredForeground : base.GetForegroundForNumber();
	}
}
