/*
 * Draws a sticker as a filled vector path scaled to fit the shape's bounds while keeping its
 * aspect ratio. The path is parsed from the configuration's SvgPath and reparsed when that
 * property changes or the configuration is replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SkiaSharp;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;

public class StickerShape : RectangleShape<IStickerConfiguration>
{
	private SKPath _path;
	public StickerShape(IStickerConfiguration config, Guid id, SKRect? bounds = null)
		: base(config, id)
	{
		// With no bounds given, the bounds set by the base constructor are kept.
		Bounds = bounds.GetValueOrDefault(Bounds);
		RegenerateBitmap();
		base.Configuration.PropertyChanged += Configuration_PropertyChanged;
	}
	public override IEnumerable<Tuple<SKPoint, ShapePartHit>> Selectors
	{
		get
		{
			// The rotator handle is dropped, so the sticker offers only the base rectangle's other
			// handles.
			return base.Selectors.Where(x => x.Item2 != ShapePartHit.Rotator);
		}
	}
	protected override void OnConfigurationChanged(IStickerConfiguration oldConfiguration, IStickerConfiguration newConfiguration)
	{
		base.OnConfigurationChanged(oldConfiguration, newConfiguration);
		if (oldConfiguration != null)
		{
			oldConfiguration.PropertyChanged -= Configuration_PropertyChanged;
		}
		if (newConfiguration != null)
		{
			newConfiguration.PropertyChanged += Configuration_PropertyChanged;
			RegenerateBitmap();
		}
	}
	private void Configuration_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "SvgPath")
		{
			RegenerateBitmap();
		}
	}
	public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
	{
		SKRect dest = Bounds.AspectFit(_path.Bounds.Size);
		// Transforms a copy, so the cached path stays in its own coordinates for the next draw.
		SKPath image = new SKPath(_path);
		try
		{
			float scaleX = dest.Width / _path.Bounds.Width;
			float scaleY = dest.Height / _path.Bounds.Height;
			// Maps the path's top-left corner onto dest's top-left corner. For example, dest
			// 100x100 at (10,20) and path bounds 40x40 at (0,0) give a scale of 2.5 and an offset
			// of (10,20).
			SKMatrix transform = SKMatrix.CreateScaleTranslation(scaleX, scaleY, dest.Left - _path.Bounds.Left * scaleX, dest.Top - _path.Bounds.Top * scaleY);
			image.Transform(ref transform);
			SKPaint borderPaint = BorderPaint;
			borderPaint.Style = SKPaintStyle.Fill;
			canvas.DrawPath(image, borderPaint);
		}
		finally
		{
			image?.Dispose();
		}
	}
	public override IEnumerable<SKPoint> GetSnappingPoints()
	{
		return new[] { Bounds.Middle() };
	}
	private void RegenerateBitmap()
	{
		// The previous path is disposed before it is replaced.
		_path?.Dispose();
		_path = SKPath.ParseSvgPathData(base.Configuration.SvgPath ?? "M0,0 M40,40");
	}
}
