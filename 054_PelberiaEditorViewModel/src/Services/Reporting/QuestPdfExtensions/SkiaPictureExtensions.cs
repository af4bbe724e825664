/*
 * Draws a Skia picture into a QuestPDF container, scaled uniformly to fit the space; a null
 * picture draws nothing.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Services.Reporting.QuestPdfExtensions;

internal static class SkiaPictureExtensions
{
    public static void DrawSkiaPicture(this IContainer container, SKPicture picture)
    {
        if (picture == null)
        {
            return;
        }

        container.Canvas((canvas, space) =>
        {
            var widthScale = space.Width / picture.CullRect.Width;
            var heightScale = space.Height / picture.CullRect.Height;
            // Taking the smaller ratio keeps the aspect ratio: a 200x100 cull rect in 100x100
            // space scales by 0.5 and fills 100x50.
            var scale = Math.Min(widthScale, heightScale);

            // Save and Restore keep the scale from affecting later drawing on the canvas.
            canvas.Save();
            canvas.Scale(scale);
            canvas.DrawPicture(picture);
            canvas.Restore();
        });
    }
}
