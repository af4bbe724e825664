/*
 * Draws a row's title cell as a Grid holding the title label, with a fixed 22-point hotkey column
 * in front when hotkeys are shown and the row has one. After the base drawing, it strokes a
 * chevron for rows with child rows and fills a playing icon right of the title for the activated
 * row. The left margin indents by row level and the right margin reserves room for that icon.
 * Clicking the chevron's hit square expands or collapses the child rows through the context.
 */
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Layout.Interfaces;
using Serilog;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using SkiaSharp;
using Pelberia.Client.Controls;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline.Styles;

namespace Pelberia.Client.Controls.Timeline.Views.Special;

internal sealed class RowTitleLabel : Padding
{
	private readonly RowViewModel _viewModel;
	private readonly BaseTimelineViewModel _context;
	private readonly Label _innerTitleLabel;
	private readonly Label _innerHotkeyLabel;
	/// <summary>
	/// Null until the first SetupGrid call, so that call always builds the grid; afterwards it
	/// records which layout is current.
	/// </summary>
	private Boolean? _needTwoColumns;
	private readonly SKPaint _chevronPaint;

	public override Boolean HasZIndexHigherThanChildren => true;

	public RowTitleLabel(RowViewModel viewModel, BaseTimelineViewModel context, Label innerTitleLabel, Label innerHotkeyLabel)
	{
		this._viewModel = viewModel;
		this._context = context;
		this._innerTitleLabel = innerTitleLabel;
		this._innerHotkeyLabel = innerHotkeyLabel;

		this._chevronPaint = new SKPaint
		{
			IsAntialias = true,
			Style = SKPaintStyle.Stroke,
			StrokeWidth = 1.5f,
			StrokeCap = SKStrokeCap.Round,
			StrokeJoin = SKStrokeJoin.Round,
		};
		this._chevronPaint.DisposeWith(this.Disposables);

		this.SetupGrid();

		viewModel
			.WhenAnyValue(_ => _.Title)
			.Subscribe(_ => this.Invalidate())
			.DisposeWith(this.Disposables);

		viewModel
			.WhenAnyValue(x => x.TitleColor)
			.Subscribe(_ => this.Invalidate())
			.DisposeWith(this.Disposables);

		// WhenAnyValue emits at once, so this also runs during construction; a margin change needs
		// a new layout, not just a repaint.
		viewModel
			.WhenAnyValue(_ => _.IsActivated)
			.Subscribe(_ =>
			{
				this.SetMargin();
				this.InvalidateLayout();
			})
			.DisposeWith(this.Disposables);

		// Skip(1) drops the value emitted on subscription, since the constructor has already built
		// the grid.
		viewModel
			.WhenAnyValue(_ => _.Hotkey)
			.Skip(1)
			.Subscribe(_ => this.AdjustAndInvalidate())
			.DisposeWith(this.Disposables);

		context
			.WhenAnyValue(_ => _.ShowHotkey)
			.Skip(1)
			.Subscribe(_ => this.AdjustAndInvalidate())
			.DisposeWith(this.Disposables);

		this.SetMargin();
	}

	private void SetMargin()
	{
		// Level 2, for example, gives TitleLeftPadding + 2 × TitleLeftLevelPadding; the right side
		// widens only while the playing icon is shown.
		var leftPadding = Style.Sizing.Content.TitleLeftPadding + Style.Sizing.Content.TitleLeftLevelPadding * this._viewModel.Level;
		var rightPadding = this._context.ShowPlaybackIndicator && this._viewModel.IsActivated ?
			Style.Icons.PlayingIconPathTemplate.Bounds.Width + Style.Sizing.Content.PlayingIndicatorRightPadding :
			Style.Sizing.Content.TitleRightPadding;

		this.Margin = new Margin(leftPadding, 0, rightPadding, 0);
	}

	private void AdjustAndInvalidate()
	{
		// True means a new grid was installed, which needs a new layout; otherwise the columns are
		// unchanged and a repaint suffices.
		var res = this.SetupGrid();

		if (res)
		{
			this.InvalidateLayout();
		}
		else
		{
			this.Invalidate();
		}
	}

	/// <summary>
	/// Returns false when the needed column count is already current; otherwise it builds a fresh
	/// Grid, re-adds the existing labels and replaces Child.
	/// </summary>
	private Boolean SetupGrid()
	{
		var needTwoColumns = this._context.ShowHotkey && !String.IsNullOrEmpty(this._viewModel.Hotkey);
		if (this._needTwoColumns == needTwoColumns)
		{
			return false;
		}

		this._needTwoColumns = needTwoColumns;

		var grid = new Grid();

		if (needTwoColumns)
		{
			grid.ColumnDefinitions =
			[
				Grid.Definition.Points(22.0f),
				Grid.Definition.Stars(1.0f)
			];

			var hotkeyBackground = new Box()
			{
				Margin = new Margin(1.0f, 4.0f, 4.0f, 4.0f),
				Fill = TimelineStyles.HotKeyBoxBackground,
				Border = new Stroke(1.2f, TimelineStyles.HotKeyBoxBorder, StrokeStyle.Line),
				BorderSides = BorderSides.All & ~BorderSides.Right,
				CornerRadius = 3
			};

			grid.AddView(hotkeyBackground, 0, 0);
			grid.AddView(this._innerHotkeyLabel, 0, 0);

			grid.AddView(this._innerTitleLabel, 1, 0);
		}
		else
		{
			grid.ColumnDefinitions =
			[
				Grid.Definition.Stars(1.0f)
			];

			grid.AddView(this._innerTitleLabel, 0, 0);
		}

		this.Child = grid;

		return true;
	}

	protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
	{
		base.RenderSelf(canvas, info);

		if (this._viewModel.HasChildRows)
		{
			// Collapsed rows get the right-pointing chevron and expanded rows the downward one,
			// each cached under its own key.
			var chevronPath = this._viewModel.IsCollapsed ?
				this.RenderCache.GetOrCreateItem("expandIconPath", this.ComposeExpandIconPath) :
				this.RenderCache.GetOrCreateItem("collapseIconPath", this.ComposeCollapseIconPath);

			// Re-read every frame so the chevron follows the title's current color.
			this._chevronPaint.Color = this._innerTitleLabel.ForegroundBrush.FillColor;
			canvas.DrawPath(chevronPath, this._chevronPaint);
		}

		if (this._context.ShowPlaybackIndicator
		    && this._viewModel.IsActivated)
		{
			// Works on a copy that is disposed after drawing, so the shared template is not moved.
			using var icon = new SKPath(Style.Icons.PlayingIconPathTemplate);
			var frame = this._innerTitleLabel.AbsoluteFrame;

			// Moves the icon's origin to the title's right edge, into the space SetMargin
			// reserved, and centers it vertically on the title.
			var dy = frame.MidY - icon.Bounds.MidY;
			icon.Transform(SKMatrix.CreateTranslation(frame.Right, dy));

			this._innerTitleLabel.ForegroundBrush.Fill(canvas, icon);
		}
	}

	private SKPath ComposeCollapseIconPath()
	{
		const Single padding = 4.0f;
		var dx = this.AbsoluteFrame.Left + padding + Style.Sizing.Icons.CollapseExpandArrowWidth / 2.0f;
		var dy = this.AbsoluteFrame.Top + 7.0f + Style.Sizing.Icons.CollapseExpandArrowHeight / 2.0f;

		var path = new SKPath();
		// Open V, 6.5 wide and 3.5 tall, pointing down and stroked rather than filled; the
		// translation shifts it by the level indent.
		path.MoveTo(new SKPoint(dx - 3.25f, dy - 1.75f));
		path.LineTo(new SKPoint(dx, dy + 1.75f));
		path.LineTo(new SKPoint(dx + 3.25f, dy - 1.75f));

		var matrix = SKMatrix.CreateTranslation(Style.Sizing.Content.TitleLeftLevelPadding * this._viewModel.Level, 0);
		path.Transform(matrix);

		return path;
	}

	private SKPath ComposeExpandIconPath()
	{
		// Anchored from the bottom; width and height swap because this chevron points right.
		var dx = this.AbsoluteFrame.Left + 6.0f + Style.Sizing.Icons.CollapseExpandArrowHeight / 2.0f;
		var dy = this.AbsoluteFrame.Bottom - 7.0f - Style.Sizing.Icons.CollapseExpandArrowWidth / 2.0f;

		var path = new SKPath();
		path.MoveTo(new SKPoint(dx - 1.75f, dy + 3.25f));
		path.LineTo(new SKPoint(dx + 1.75f, dy));
		path.LineTo(new SKPoint(dx - 1.75f, dy - 3.25f));

		var matrix = SKMatrix.CreateTranslation(Style.Sizing.Content.TitleLeftLevelPadding * this._viewModel.Level, 0);
		path.Transform(matrix);

		return path;
	}

	private SKPath ComposeCollapseExpandHitPath()
	{
		const Single padding = 3.0f;
		// Works out to ArrowWidth + 3. For an arrow width of 10, the square is 13 per side, with
		// its bottom edge 4 above the frame bottom.
		var iconDimension = Style.Sizing.Icons.CollapseExpandArrowWidth + 2 * padding - padding;

		var path = new SKPath();
		path.MoveTo(new SKPoint(this.AbsoluteFrame.Left + padding, this.AbsoluteFrame.Bottom - padding - 1.0f));
		path.RLineTo(new SKPoint(0.0f, -iconDimension));
		path.RLineTo(new SKPoint(iconDimension, 0.0f));
		path.RLineTo(new SKPoint(0.0f, iconDimension));
		path.RLineTo(new SKPoint(-iconDimension, 0.0f));

		var matrix = SKMatrix.CreateTranslation(Style.Sizing.Content.TitleLeftLevelPadding * this._viewModel.Level, 0);
		path.Transform(matrix);

		return path;
	}

	public override Boolean HitTest(SKPoint location, out ShapePartHit partHit)
	{
		// Only the chevron square of a row with child rows claims the pointer.
		if (this.AbsoluteFrame.Contains(location) &&
		    this._viewModel.HasChildRows &&
		    this.RenderCache.GetOrCreateItem("collapseExpandHitPath", this.ComposeCollapseExpandHitPath).Contains(location.X, location.Y))
		{
			partHit = ShapePartHit.Inside;
			return true;
		}

		partHit = ShapePartHit.None;
		return false;
	}

	public override void MouseUp(MouseEventData eventData)
	{
		// Toggles the row: a collapsed row expands its children, and any other row collapses them.
		if (this._viewModel.IsCollapsed)
		{
			this._context.ExpandChildRows(this._viewModel);
			return;
		}

		this._context.CollapseChildRows(this._viewModel);
	}
}
