/*
 * Draws a visual and its descendants once into a DrawingContext by depth-first recursion. For each
 * visual it pushes the offset and render transform, opacity, bounds clip, geometry clip and
 * opacity mask. It then draws the visual itself and its children in ZIndex order, skipping clipped
 * children whose transformed bounds miss the running clip rectangle, which is kept in the current
 * visual's local coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.VisualTree;

namespace Pelberia.Pdf
{
	/// <summary>
	/// Draws a visual tree once into a given context.
	/// </summary>
	public class PdfRenderer : IDisposable
	{
		private readonly Visual _root;

		/// <summary>
		/// The clip defaults to the visual's full size at its local origin.
		/// </summary>
		public static void Render(Visual visual, Avalonia.Media.DrawingContext context)
		{
			Render(visual, context, new Rect(visual.Bounds.Size));
		}

		public static void Render(Visual visual, Avalonia.Media.DrawingContext context, Rect clipBounds)
		{
			using (var renderer = new PdfRenderer(visual))
			{
				renderer.Render(context, visual, clipBounds);
			}
		}

		/// <summary>
		/// Creates a new instance of the <see cref="PdfRenderer"/> class.
		/// </summary>
		/// <param name="root">The render root.</param>
		public PdfRenderer(Visual root)
		{
			_root = root ?? throw new ArgumentNullException(nameof(root));
		}

		 /// <summary>
		 /// Holds nothing to release.
		 /// </summary>
		 void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Returns the bounds in parent coordinates after the render transform is applied about its
		/// origin. For example, bounds (10,10,100,50) with a centre origin rotated 90° give
		/// (35,-15,50,100).
		/// </summary>
		private static Rect GetTransformedBounds(Visual visual)
		{
			if (visual.RenderTransform is null)
				return visual.Bounds;

			var origin = visual.RenderTransformOrigin.ToPixels(new Size(visual.Bounds.Width, visual.Bounds.Height));
			var offset = Matrix.CreateTranslation(visual.Bounds.Position + origin);
			// In row-vector order, this moves the pivot to zero, applies the transform and moves
			// it back.
			var m = -offset * visual.RenderTransform.Value * offset;
			return visual.Bounds.TransformToAABB(m);
		}
		private void Render(DrawingContext context, Visual visual, Rect clipRect)
		{
			var opacity = visual.Opacity;
			var clipToBounds = visual.ClipToBounds;
			var originalClipRect = new Rect(visual.Bounds.Size);

			// An invisible or fully transparent visual draws nothing, including its children.
			if (visual.IsVisible && opacity > 0)
			{
				var offset = Matrix.CreateTranslation(visual.Bounds.Position);

				var renderTransformMatrix = Matrix.Identity;

				if (visual.RenderTransform != null)
				{
					var origin = visual.RenderTransformOrigin.ToPixels(new Size(visual.Bounds.Width, visual.Bounds.Height));
					var offsetForRenderTransform = Matrix.CreateTranslation(origin);

					renderTransformMatrix = (-offsetForRenderTransform) * visual.RenderTransform.Value * (offsetForRenderTransform);
				}

				// The render transform applies before the translation to the visual's position.
				offset = renderTransformMatrix * offset;
				if (clipToBounds)
				{
					// The running clip only shrinks for ClipToBounds visuals and is used only to
					// cull children.
					clipRect = clipRect.Intersect(new Rect(visual.Bounds.Size));
				}

				// The transform is pushed first (before the parent's, as Avalonia 11's PushTransform
				// does), so the clip, geometry clip and opacity mask are in local coordinates. They
				// are undone in reverse order.
				using (context.PushTransform(offset))
				using (context.PushOpacity(opacity))
				using (clipToBounds ? context.PushClip(originalClipRect) : default(DrawingContext.PushedState?))
				using (visual.Clip != null ? context.PushGeometryClip(visual.Clip) : default(DrawingContext.PushedState?))
				using (visual.OpacityMask != null ? context.PushOpacityMask(visual.OpacityMask, originalClipRect) : default(DrawingContext.PushedState?))
				{
					visual.Render(context);

					foreach (var child in visual.GetVisualChildren().OrderBy(x => x.ZIndex))
					{
						var childBounds = GetTransformedBounds(child);

						// Children that do not clip to their bounds are always rendered, even when
						// they lie outside the clip.
						if (child.ClipToBounds == false || clipRect.Intersects(childBounds))
						{
							// Shifts the clip into the child's coordinates using the position of
							// its transformed bounds.
							var childClipRect = clipRect.Translate(-childBounds.Position);

							Render(context, child, childClipRect);
						}
					}
				}
			}
		}
	}
}
