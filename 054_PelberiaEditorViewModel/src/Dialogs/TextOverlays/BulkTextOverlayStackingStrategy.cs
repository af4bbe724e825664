/*
 * Places bulk text overlay shapes in a vertical stack anchored at one of the four canvas corners,
 * 20 units in from the edges. StackItem first walks the shapes already in that corner's column to
 * find the end of the chain. One of four corner helpers then puts the new rectangle flush against
 * that shape, wrapping back to the corner if it would leave the canvas. The shape's bounds,
 * placement order and stacked flag are updated in place, so a shape already stacked with real
 * bounds is left untouched.
 */
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

public class BulkTextOverlayStackingStrategy
{
	public bool StackItem(
		BulkTextOverlayShape shape,
		IEnumerable<BulkTextOverlayShape> stackedShapes,
		bool stackFromTop,
		bool stackFromLeft,
		SKSize canvasMaxPoint)
	{
		var shapeConfiguration = shape.Configuration;

		// Bounds with Left and Top of -1 mean the shape has not been placed yet, so it is stacked
		// again even if IsStacked is already true.
		var bulkTextOverlayExistingBoundsUnchanged = shape.Bounds is { Left: -1, Top: -1 };

		if (!shapeConfiguration.IsStacked || bulkTextOverlayExistingBoundsUnchanged)
		{
			var initialBounds = BulkTextOverlayLayout.InitialBoundsFor(shapeConfiguration.LogicalWidth);

			var lastStacked = FindLastStackedFromCorner(stackedShapes, stackFromTop, stackFromLeft, canvasMaxPoint);

			// With no previous shape this gives an all-zero rect, which the corner helpers take as
			// a signal to start at the margin.
			var lastBounds = lastStacked?.Bounds ?? default;

			var bounds = stackFromTop
				? stackFromLeft ? StackFromTopLeft(initialBounds, lastBounds, canvasMaxPoint) : StackFromTopRight(initialBounds, lastBounds, canvasMaxPoint)
				: stackFromLeft ? StackFromBottomLeft(initialBounds, lastBounds, canvasMaxPoint) : StackFromBottomRight(initialBounds, lastBounds, canvasMaxPoint);

			shape.Bounds = bounds;

			// The order continues from the shape this one follows: a previous order of 3 gives 4,
			// and no previous shape gives 1.
			shapeConfiguration.BulkTextOverlayPlacementOrder = (lastStacked?.Configuration.BulkTextOverlayPlacementOrder ?? 0) + 1;

			shapeConfiguration.IsStacked = true;

			return true;
		}

		return false;
	}

	private static SKRect StackFromTopLeft(SKRect initialBounds, SKRect lastStacked, SKSize canvasMaxPoint)
	{
		// Example: on an 800x600 canvas with a 200x50 shape and a previous bottom of 580, the rect
		// is 20,580 to 220,630. Its bottom exceeds 600, so it wraps to 20,20.
		var top = lastStacked != default ? lastStacked.Bottom + 0f : 20f;
		var left = 20f;
		var bounds = new SKRect(left, top, left + initialBounds.Width, top + initialBounds.Height);

		if (IsRectOutOfCanvas(bounds, canvasMaxPoint))
		{
			bounds.Location = new SKPoint(20f, 20f);
		}

		return bounds;
	}

	private static SKRect StackFromBottomLeft(SKRect initialBounds, SKRect lastStacked, SKSize canvasMaxPoint)
	{
		// Bottom stacks grow upward: the new shape's bottom meets the previous shape's top.
		var bottom = lastStacked != default ? lastStacked.Top - 0f : canvasMaxPoint.Height - 20f;
		var left = 20f;
		var bounds = new SKRect(left, bottom - initialBounds.Height, left + initialBounds.Width, bottom);

		if (IsRectOutOfCanvas(bounds, canvasMaxPoint))
		{
			bounds.Location = new SKPoint(20f, canvasMaxPoint.Height - 20f - initialBounds.Height);
		}

		return bounds;
	}

	private static SKRect StackFromTopRight(SKRect initialBounds, SKRect lastStacked, SKSize canvasMaxPoint)
	{
		var top = lastStacked != default ? lastStacked.Bottom + 0f : 20f;
		// Right-anchored stacks keep the right edge 20 in from the canvas width and extend
		// leftward by the shape's width.
		var right = canvasMaxPoint.Width - 20f;
		var bounds = new SKRect(right - initialBounds.Width, top, right, top + initialBounds.Height);

		if (IsRectOutOfCanvas(bounds, canvasMaxPoint))
		{
			bounds.Location = new SKPoint(canvasMaxPoint.Width - 20f - initialBounds.Width, 20f);
		}

		return bounds;
	}

	private static SKRect StackFromBottomRight(SKRect initialBounds, SKRect lastStacked, SKSize canvasMaxPoint)
	{
		var bottom = lastStacked != default ? lastStacked.Top - 0f : canvasMaxPoint.Height - 20f;
		var right = canvasMaxPoint.Width - 20f;
		var bounds = new SKRect(right - initialBounds.Width, bottom - initialBounds.Height, right, bottom);

		if (IsRectOutOfCanvas(bounds, canvasMaxPoint))
		{
			bounds.Location = new SKPoint(canvasMaxPoint.Width - 20f - initialBounds.Width, canvasMaxPoint.Height - 20f - initialBounds.Height);
		}

		return bounds;
	}

	/// <summary>
	/// An edge lying exactly on the canvas border still counts as inside.
	/// </summary>
	private static bool IsRectOutOfCanvas(SKRect bounds, SKSize canvasMaxPoint)
		=> bounds.Left < 0 || bounds.Right > canvasMaxPoint.Width || bounds.Top < 0 || bounds.Bottom > canvasMaxPoint.Height;

	private static BulkTextOverlayShape? FindLastStackedFromCorner(
		IEnumerable<BulkTextOverlayShape> stackedShapes,
		bool stackFromTop,
		bool stackFromLeft,
		SKSize canvasMaxPoint)
	{
		// This stays null when no shape in the column touches the starting margin, so StackItem
		// starts from the corner.
		BulkTextOverlayShape? lastStacked = null;

		// X anchor is fixed for the entire iteration — determines which column we're stacking in
		var anchorX = stackFromLeft ? 20f : canvasMaxPoint.Width - 20f;

		// Y anchor moves as we stack — tracks the current insertion point
		var anchorY = stackFromTop ? 20f : canvasMaxPoint.Height - 20f;

		// Filter to shapes in the same column using the correct edge
		var shapesInColumn = stackedShapes
			.Where(s => anchorX.NearEqualTo(stackFromLeft ? s.Bounds.Left : s.Bounds.Right, float.Epsilon))
			.ToList();

		// Each hit moves the anchor to the far edge of that shape, so a gap in the chain ends the
		// walk.
		while (true)
		{
			// Find shapes that occupy the anchor Y slot using the correct edge
			var next = shapesInColumn
				.Where(s => anchorY.NearEqualTo(stackFromTop ? s.Bounds.Top : s.Bounds.Bottom, float.Epsilon))
				.OrderByDescending(s => s.Bounds.Height)
				.FirstOrDefault();

			if (next is null) break;

			lastStacked = next;

			// Advance anchor past the found shape
			anchorY = stackFromTop
				? next.Bounds.Bottom + 0f
				: next.Bounds.Top - 0f;
		}

		return lastStacked;
	}
}
