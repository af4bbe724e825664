/*
 * Rasterizes a StreamGeometry into a bitmap of the requested size. TransformToFit scales the
 * geometry uniformly to fit and centres it, and that transform is pushed while drawing.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Pelberia.Client.Controls.Avalonia.Extensions;

using Matrix = global::Avalonia.Matrix;

public static class AvaloniaPathRenderer
{
	public static Bitmap RenderPathToBitmap(StreamGeometry geometry, Size size, IBrush? fill = null, IBrush? stroke = null, double strokeThickness = 0.0)
	{
		// The pixel size truncates fractions, so a width of 31.9 becomes 31.
		RenderTargetBitmap bitmap = new RenderTargetBitmap(new PixelSize((int)size.Width, (int)size.Height));

		using (DrawingContext context = bitmap.CreateDrawingContext(false))
		{
			Matrix transform = TransformToFit(size, geometry);
			using DrawingContext.PushedState state = context.PushTransform(transform);
			// Without a stroke brush a black pen is used with the given thickness, which defaults
			// to 0.
			context.DrawGeometry(fill, new Pen(stroke ?? Brushes.Black, strokeThickness), geometry);
		}

		return bitmap;
	}

	private static Matrix TransformToFit(Size targetSize, StreamGeometry geometry)
	{
		Rect geometryBounds = geometry.Bounds;
		Size geometrySize = geometryBounds.Size;

		double ratioX = targetSize.Width / geometrySize.Width;
		double ratioY = targetSize.Height / geometrySize.Height;
		// Example: target 100x50, bounds 20x20 at (5,5): ratios are 5 and 2.5, scale is 2.5,
		// scaled size is 50x50, translateX = 25 - 12.5 = 12.5, translateY = 0 - 12.5 = -12.5.
		double scale = Math.Min(ratioX, ratioY);

		double scaledWidth = geometrySize.Width * scale;
		double scaledHeight = geometrySize.Height * scale;

		double translateX = (targetSize.Width - scaledWidth) / 2 - geometryBounds.X * scale;
		double translateY = (targetSize.Height - scaledHeight) / 2 - geometryBounds.Y * scale;

		Matrix scaleMatrix = Matrix.CreateScale(scale, scale);
		Matrix translateMatrix = Matrix.CreateTranslation(translateX, translateY);

		// Scale is applied first and translation second, so the offsets are in target pixels.
		return scaleMatrix * translateMatrix;
	}
}
