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
	/// Draws a visual tree once into a given context. The live-rendering members of IRenderer throw
	/// NotSupportedException.
	/// </summary>
	public class PdfRenderer : IRenderer, IVisualBrushRenderer
	{
		private readonly IVisual _root;

		public static void Render(IVisual visual, IRenderTarget target)
		{
			using (var renderer = new PdfRenderer(visual))
			using (var context = new DrawingContext(target.CreateDrawingContext(renderer)))
			{
				renderer.Render(context, visual, visual.Bounds);
			}
		}

		/// <summary>
		/// The clip starts at the origin with the visual's size, not at its Bounds position.
		/// </summary>
		public static void Render(IVisual visual, Avalonia.Media.DrawingContext context)
		{
			Render(visual, context, new Rect(visual.Bounds.Size));
		}

		public static void Render(IVisual visual, Avalonia.Media.DrawingContext context, Rect clipBounds)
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
		public PdfRenderer(IVisual root)
		{
			Contract.Requires<ArgumentNullException>(root != null);

			_root = root;
		}

		/// <inheritdoc/>
		event EventHandler<SceneInvalidatedEventArgs>? IRenderer.SceneInvalidated
		{
			add { }
			remove { }
		}

		bool IRenderer.DrawFps
		{
			get;
			set;
		}

		bool IRenderer.DrawDirtyRects
		{
			get;
			set;
		}

		 void IDisposable.Dispose()
		{
		}




		/// <inheritdoc/>
		Size IVisualBrushRenderer.GetRenderTargetSize(IVisualBrush brush)
		{
			(brush.Visual as IVisualBrushInitialize)?.EnsureInitialized();
			return brush.Visual?.Bounds.Size ?? Size.Empty;
		}

		/// <inheritdoc/>
		void IVisualBrushRenderer.RenderVisualBrush(IDrawingContextImpl context, IVisualBrush brush)
		{
			var visual = brush.Visual;
			Render(new DrawingContext(context), visual, visual.Bounds);
		}
		private static void ClearTransformedBounds(IVisual visual)
		{
			foreach (var i in visual.GetSelfAndVisualDescendants())
			{
				i.TransformedBounds = null;
			}
		}

		private static Rect GetTransformedBounds(IVisual visual)
		{
			if (visual.RenderTransform is null)
				return visual.Bounds;

			// The transform pivots on the origin in parent coordinates. For example, bounds
			// (10,20,100x50) with a centred origin (50,25) pivot at (60,45).
			var origin = visual.RenderTransformOrigin.ToPixels(new Size(visual.Bounds.Width, visual.Bounds.Height));
			var offset = Matrix.CreateTranslation(visual.Bounds.Position + origin);
			var m = -offset * visual.RenderTransform.Value * offset;
			return visual.Bounds.TransformToAABB(m);
		}
		private void Render(DrawingContext context, IVisual visual, Rect clipRect)
		{
			var opacity = visual.Opacity;
			var clipToBounds = visual.ClipToBounds;
			var originalClipRect = new Rect(visual.Bounds.Size);

			if (visual.IsVisible && opacity > 0)
			{
				var offset = Matrix.CreateTranslation(visual.Bounds.Position);

				var renderTransformMatrix = Matrix.Identity;

				if (visual.RenderTransform != null)
				{
					var origin = visual.RenderTransformOrigin.ToPixels(new Size(visual.Bounds.Width, visual.Bounds.Height));
					var offsetForRenderTransform = Matrix.CreateTranslation(origin);

					// The pivot here is in local coordinates. The translation to the parent
					// position is applied after the render transform.
					renderTransformMatrix = (-offsetForRenderTransform) * visual.RenderTransform.Value * (offsetForRenderTransform);
				}

				offset = renderTransformMatrix * offset;
				if (clipToBounds)
				{
					clipRect = clipRect.Intersect(new Rect(visual.Bounds.Size));
				}

				// The transform is pushed first, so the clip, geometry clip and opacity mask are
				// in local coordinates. They are undone in reverse order.
				using (context.PushPostTransform(offset))
				using (context.PushOpacity(opacity))
				using (clipToBounds ? context.PushClip(originalClipRect) : default)
				using (visual.Clip != null ? context.PushGeometryClip(visual.Clip) : default)
				using (visual.OpacityMask != null ? context.PushOpacityMask(visual.OpacityMask, originalClipRect) : default)
				using (context.PushTransformContainer())
				{
					VisualRender(visual, context);

					visual.TransformedBounds = new TransformedBounds(originalClipRect, new Rect(), context.CurrentContainerTransform);



					// OrderBy is stable, so children with equal ZIndex keep their order, and
					// higher ZIndex is drawn later, on top.
					foreach (var child in visual.VisualChildren.OrderBy(x => x, ZIndexComparer.Instance))
					{
						var childBounds = GetTransformedBounds(child);

						// Children that do not clip to their bounds are always drawn, even outside
						// the clip rectangle.
						if (child.ClipToBounds == false || clipRect.Intersects(childBounds))
						{
							// Shifts the clip into the child's coordinate space.
							var childClipRect = clipRect.Translate(-childBounds.Position);

							Render(context, child, childClipRect);
						}
						else
							ClearTransformedBounds(child);
					}
				}
			}

			// A visible visual with zero opacity is skipped but keeps its previous
			// TransformedBounds.
			if (!visual.IsVisible)
				ClearTransformedBounds(visual);
		}

		private void VisualRender(IVisual visual, DrawingContext context)
		{
			// The platform context sees the visual only while it renders and is reset afterwards.
			var _platHackContext = context.PlatformImpl as IVisualRenderContext;
			if (_platHackContext != null)
			{
				_platHackContext.Context = visual;
			}

			visual.Render(context);

			if (_platHackContext != null)
			{
				_platHackContext.Context = null;
			}
		}


		void IRenderer.AddDirty(IVisual visual)
		{
			throw new NotSupportedException();
		}

		IEnumerable<IVisual> IRenderer.HitTest(Point p, IVisual root, Func<IVisual, bool>? filter)
		{
			throw new NotSupportedException();
		}

		IVisual? IRenderer.HitTestFirst(Point p, IVisual root, Func<IVisual, bool>? filter)
		{
			throw new NotSupportedException();
		}

		void IRenderer.RecalculateChildren(IVisual visual)
		{
			throw new NotSupportedException();
		}

		void IRenderer.Resized(Size size)
		{
			throw new NotSupportedException();
		}

		void IRenderer.Paint(Rect rect)
		{
			throw new NotSupportedException();
		}

		 void IRenderer.Start()
		{
			throw new NotSupportedException();
		}

		 void IRenderer.Stop()
		{
			throw new NotSupportedException();
		}
	}
}
