/*
 * Decodes images so they display upright. It reads the encoded origin (the EXIF orientation)
 * through an SKCodec, and for any origin other than TopLeft it redraws the decoded bitmap through
 * a flip or rotation matrix into a new bitmap. A null origin means the bytes could not be opened
 * as an image.
 */
using SkiaSharp;

namespace Pelberia.Client.Skia.Utilities;

public static class ImageOrientationHelper
{
    public static SKBitmap DecodeUpright(byte[] imageContent)
    {
        if (imageContent is null)
        {
            return null;
        }

        SKEncodedOrigin? origin = GetEncodedOrigin(imageContent);

        // No codec means the format is unrecognised, so decoding is skipped and null is returned.
        if (origin is null)
        {
            return null;
        }

        SKBitmap raw = SKBitmap.Decode(imageContent);

        if (raw is null || !RequiresTransform(origin))
        {
            return raw;
        }

        // The caller owns the returned bitmap. The unoriented source is disposed once the oriented
        // copy is drawn, even if drawing throws.
        try
        {
            return ApplyOrigin(raw, origin.Value);
        }
        finally
        {
            raw.Dispose();
        }
    }

    public static bool IsUpright(byte[] imageContent)
    {
        // Null content and content whose origin can't be read both count as upright, since nothing
        // can be transformed.
        return imageContent is null || !RequiresTransform(GetEncodedOrigin(imageContent));
    }

    /// <summary>
    /// Copies the bytes into SKData for the codec; the codec is null for unrecognised data, which
    /// yields a null origin.
    /// </summary>
    private static SKEncodedOrigin? GetEncodedOrigin(byte[] imageContent)
    {
        using SKData data = SKData.CreateCopy(imageContent);

        using SKCodec codec = SKCodec.Create(data);

        return codec?.EncodedOrigin;
    }

    private static bool RequiresTransform(SKEncodedOrigin? origin)
    {
        return origin is not null and not SKEncodedOrigin.TopLeft;
    }

    private static SKBitmap ApplyOrigin(SKBitmap source, SKEncodedOrigin origin)
    {
        // SKMatrix arguments run scaleX, skewX, transX, skewY, scaleY, transY, then perspective.
        // TopRight maps x to width − x, a horizontal mirror, and LeftTop swaps x and y. The four
        // origins whose matrices exchange x and y also swap width and height. Unknown origins fall
        // back to identity.
        int width = source.Width;
        int height = source.Height;

        (SKMatrix matrix, bool swapsDimensions) = origin switch
        {
            SKEncodedOrigin.TopRight    => (new SKMatrix(-1, 0, width, 0, 1, 0, 0, 0, 1), false),
            SKEncodedOrigin.BottomRight => (new SKMatrix(-1, 0, width, 0, -1, height, 0, 0, 1), false),
            SKEncodedOrigin.BottomLeft  => (new SKMatrix(1, 0, 0, 0, -1, height, 0, 0, 1), false),
            SKEncodedOrigin.LeftTop     => (new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1), true),
            SKEncodedOrigin.RightTop    => (new SKMatrix(0, -1, height, 1, 0, 0, 0, 0, 1), true),
            SKEncodedOrigin.RightBottom => (new SKMatrix(0, -1, height, -1, 0, width, 0, 0, 1), true),
            SKEncodedOrigin.LeftBottom  => (new SKMatrix(0, 1, 0, -1, 0, width, 0, 0, 1), true),
            _                           => (SKMatrix.Identity, false)
        };

        int destinationWidth = swapsDimensions ? height : width;
        int destinationHeight = swapsDimensions ? width : height;

        // With only a size given, the bitmap takes Skia's platform default colour type.
        var oriented = new SKBitmap(new SKImageInfo(destinationWidth, destinationHeight));

        using var canvas = new SKCanvas(oriented);
        canvas.SetMatrix(matrix);
        canvas.DrawBitmap(source, 0, 0);

        return oriented;
    }
}
