/*
 * Draws a row-number cell. Besides the inner label, it paints triangle arrows at the top and
 * bottom when the row above or below is hidden, and a colored strip on the left when the row has a
 * flagged or suggested color. The arrow shapes, their click areas and the strip are built from
 * AbsoluteFrame and Style sizes and cached in RenderCache. Hover and click share one hit routine:
 * over an arrow area the cursor becomes a hand, and releasing there asks the context to unhide the
 * adjacent rows.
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

internal class RowNumberLabel : Padding
{
	/// <summary>
	/// Keys for shapes stored in RenderCache; each must stay unique within this view.
	/// </summary>
	private const String FlaggedRowBoxKey = "flaggedRowBox";
	private const String ExpandPreviousRowIconPathKey = "expandPreviousRowIconPath";
	private const String ExpandPreviousRowIconHitBoxKey = "expandPreviousRowIconHitBox";
	private const String ExpandNextRowIconPathKey = "expandNextRowIconPath";
	private const String ExpandNextRowIconHitBoxKey = "expandNextRowIconHitBox";

	private readonly INativeHost _host;
	private readonly RowViewModel _viewModel;
	private readonly BaseTimelineViewModel _context;
	private readonly Label _innerLabel;

	public RowNumberLabel(RowViewModel viewModel, BaseTimelineViewModel context, Label innerLabel, INativeHost host)
	{
		this._viewModel = viewModel;
		this._context = context;
		this._innerLabel = innerLabel;
		this._host = host;

		this.Child = innerLabel;

		// Both subscriptions only repaint the cell and leave the layout unchanged.
		context
			.WhenAnyValue(x => x.ShowHotkey)
			.Subscribe(_ => this.Invalidate())
			.DisposeWith(this.Disposables);

		viewModel
			.WhenAnyValue(x => x.Hotkey)
			.Subscribe(_ => this.Invalidate())
			.DisposeWith(this.Disposables);
	}

	protected override void RenderSelf(SKCanvas canvas, SKImageInfo info)
	{
		base.RenderSelf(canvas, info);

		if (this._viewModel.IsPreviousRowHidden)
		{
			// Filled with the inner label's brush so the arrow matches the number's color.
			var path = this.RenderCache.GetOrCreateItem(RowNumberLabel.ExpandPreviousRowIconPathKey, this.ComposeExpandPreviousRowIconPath);
			this._innerLabel.ForegroundBrush.Fill(canvas, path);
		}

		if (this._viewModel.IsNextRowHidden)
		{
			var path = this.RenderCache.GetOrCreateItem(RowNumberLabel.ExpandNextRowIconPathKey, this.ComposeExpandNextRowIconPath);
			this._innerLabel.ForegroundBrush.Fill(canvas, path);
		}

		// Drawn after the arrows, so the strip covers any part of them it overlaps.
		var flaggedOrSuggestedColor = this._viewModel.FlaggedOrSuggestedColor;
		if (flaggedOrSuggestedColor.HasValue)
		{
			var flaggedRowBox = this.RenderCache.GetOrCreateItem(RowNumberLabel.FlaggedRowBoxKey, this.ComposeFlaggedRowBox);
			using var flaggedRowPaint = new SKPaint { Color = flaggedOrSuggestedColor.Value};
			canvas.DrawRect(flaggedRowBox, flaggedRowPaint);
		}

	}

	public override Boolean HitTest(SKPoint location, out ShapePartHit partHit)
	{
		// Only a shown arrow's click area claims the pointer; the rest of the cell reports no hit.
		if (this.AbsoluteFrame.Contains(location) &&
		    this.IsAnyExpandAdjacentRowAreaHit(location, out _))
		{
			partHit = ShapePartHit.Inside;
			return true;
		}

		partHit = ShapePartHit.None;
		return false;
	}

	public override void MouseUp(MouseEventData eventData)
	{
		// The out value picks the side: true unhides the rows above and false the rows below, and
		// the change is saved to history.
		if (this.IsAnyExpandAdjacentRowAreaHit(eventData.Location, out var isPreviousRowHitBoxHit) &&
		    isPreviousRowHitBoxHit != null)
		{
			this._context.UnhideAdjacentRows(this._viewModel, isPreviousRowHitBoxHit.Value, saveToHistory: true);
		}
	}

	public override void MouseLeave(MouseEventData eventData)
	{
		base.MouseLeave(eventData);
		// Without this, a hand cursor set over an arrow would remain after the pointer leaves.
		this._host.SetCursor(SkiaCursorType.Arrow);
	}

	public override void MouseMove(MouseEventData eventData)
	{
		base.MouseMove(eventData);

		var cursorType = SkiaCursorType.Arrow;
		if (this.IsAnyExpandAdjacentRowAreaHit(eventData.Location, out _))
		{
			cursorType = SkiaCursorType.Hand;
		}

		this._host.SetCursor(cursorType);
	}

	/// <summary>
	/// The out value is true for the top area, false for the bottom area and null for neither. The
	/// top area is tested first, so where both overlap on a short row, the top one wins.
	/// </summary>
	private Boolean IsAnyExpandAdjacentRowAreaHit(SKPoint location, out Boolean? isPreviousRowHitBoxHit)
	{
		var hitBox = this.RenderCache.GetOrCreateItem(RowNumberLabel.ExpandPreviousRowIconHitBoxKey, () => this.ComposeExpandAdjacentRowIconHitBox(isForPreviousRow: true));
		if (this._viewModel.IsPreviousRowHidden &&
		    hitBox.Contains(location))
		{
			isPreviousRowHitBoxHit = true;
			return true;
		}

		hitBox = this.RenderCache.GetOrCreateItem(RowNumberLabel.ExpandNextRowIconHitBoxKey, () => this.ComposeExpandAdjacentRowIconHitBox(isForPreviousRow: false));
		if (this._viewModel.IsNextRowHidden &&
		    hitBox.Contains(location))
		{
			isPreviousRowHitBoxHit = false;
			return true;
		}

		isPreviousRowHitBoxHit = null;
		return false;
	}

	private SKRect ComposeExpandAdjacentRowIconHitBox(Boolean isForPreviousRow)
	{
		// For example, with NumberLeftPadding 4, arrow width 8 and HitBoxPadding 2, the box spans
		// x from Left to Left + 14, which covers the arrow plus a margin.
		return new SKRect(
			this.AbsoluteFrame.Left,
			isForPreviousRow ?
				this.AbsoluteFrame.Top:
				this.AbsoluteFrame.Bottom - Style.Sizing.Content.NumberVerticalPadding - Style.Sizing.Icons.UnhideRowArrowHeight - Style.Sizing.Icons.UnhideRowArrowHitBoxPadding,
			this.AbsoluteFrame.Left + Style.Sizing.Content.NumberLeftPadding + Style.Sizing.Icons.UnhideRowArrowWidth + Style.Sizing.Icons.UnhideRowArrowHitBoxPadding,
			isForPreviousRow ?
				this.AbsoluteFrame.Top + Style.Sizing.Content.NumberVerticalPadding + Style.Sizing.Icons.UnhideRowArrowHeight + Style.Sizing.Icons.UnhideRowArrowHitBoxPadding:
				this.AbsoluteFrame.Bottom);
	}

	private SKPath ComposeExpandPreviousRowIconPath()
	{
		// The flat edge lies along the top and the apex sits ArrowHeight below at half the width,
		// so it points down; the translation moves it inside the top click area.
		var path = new SKPath();
		path.MoveTo(new SKPoint(this.AbsoluteFrame.Left, this.AbsoluteFrame.Top));
		path.RLineTo(new SKPoint(Style.Sizing.Icons.UnhideRowArrowWidth, 0.0f));
		path.RLineTo(new SKPoint(-Style.Sizing.Icons.UnhideRowArrowWidth * 0.5f, Style.Sizing.Icons.UnhideRowArrowHeight));
		path.Close();

		var matrix = SKMatrix.CreateTranslation(Style.Sizing.Content.NumberLeftPadding, Style.Sizing.Content.NumberVerticalPadding);
		path.Transform(matrix);
		return path;
	}

	private SKPath ComposeExpandNextRowIconPath()
	{
		var path = new SKPath();
		// Points up. Shifting by Height - ArrowHeight - NumberVerticalPadding puts the flat edge
		// at Bottom - NumberVerticalPadding.
		path.MoveTo(new SKPoint(this.AbsoluteFrame.Left, this.AbsoluteFrame.Top + Style.Sizing.Icons.UnhideRowArrowHeight));
		path.RLineTo(new SKPoint(Style.Sizing.Icons.UnhideRowArrowWidth, 0.0f));
		path.RLineTo(new SKPoint(-Style.Sizing.Icons.UnhideRowArrowWidth * 0.5f, -Style.Sizing.Icons.UnhideRowArrowHeight));
		path.Close();

		var matrix = SKMatrix.CreateTranslation(Style.Sizing.Content.NumberLeftPadding, this.AbsoluteFrame.Height - Style.Sizing.Icons.UnhideRowArrowHeight - Style.Sizing.Content.NumberVerticalPadding);
		path.Transform(matrix);
		return path;
	}

	private SKRect ComposeFlaggedRowBox()
	{
		// Full-height strip along the left edge, RowFlaggedBoxWidth wide.
		return new SKRect(
			this.AbsoluteFrame.Left,
			this.AbsoluteFrame.Top,
			this.AbsoluteFrame.Left + Style.Sizing.Content.RowFlaggedBoxWidth,
			this.AbsoluteFrame.Bottom);
	}
}
