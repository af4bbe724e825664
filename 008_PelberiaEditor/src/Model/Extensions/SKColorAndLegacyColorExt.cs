/*
 * Converts between the legacy overlay Color and SkiaSharp's SKColor channel by channel, keeping
 * red, green, blue and alpha, and maps null to null.
 */
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Color = Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer.Color;

namespace Pelberia.Editor.Model.Extensions
{
	public static class SKColorAndLegacyColorExt
	{
		public static SKColor? ToSKColor(this Color?  clr)
		{
			return clr.HasValue ? new SKColor(clr.Value.R, clr.Value.G, clr.Value.B, clr.Value.A) : null;
		}

		public static Color? ToLegacyColor(this SKColor? clr)
		{
			return clr.HasValue ? new Color() { R = clr.Value.Red, G = clr.Value.Green, B = clr.Value.Blue, A = clr.Value.Alpha } : null;
		}
	}
}
