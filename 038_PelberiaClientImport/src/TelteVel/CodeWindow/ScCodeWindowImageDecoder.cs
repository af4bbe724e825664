/*
 * Decodes an embedded image from a keyed plist archive into a raw four-bytes-per-pixel buffer, and
 * re-encodes such buffers as PNG. TryDecodeImageDictionary reads width, height and data from the
 * parallel NS.keys/NS.objects arrays, resolving references against the shared objects table. It
 * then inflates zlib-wrapped data and checks the byte count against width × height × 4. Size
 * problems are added to the optional warnings list, while missing or invalid fields simply yield
 * null. EncodePng works on the resulting ScEmbeddedImage independently of the decoding path.
 */
using System.IO.Compression;
using Claunia.PropertyList;
using SkiaSharp;

namespace Pelberia.Client.Import.TelteVel.CodeWindow;

public static class ScCodeWindowImageDecoder
{
    /// <summary>Attempts to decode embedded image NSDictionary metadata.</summary>
    internal static ScEmbeddedImage TryDecodeImageDictionary(NSArray objects, NSDictionary? imageDictionary, IList<string> warnings)
    {
        if (imageDictionary is null)
        {
            return null;
        }

        if (!TryReadNsDictionary(objects, imageDictionary, out var width, out var height, out var dataBytes))
        {
            return null;
        }

        if (width <= 0 || height <= 0 || dataBytes is null || dataBytes.Length == 0)
        {
            return null;
        }

        // The product is computed in long so a large width × height cannot overflow int; for
        // example, 100 × 50 needs 20000 bytes.
        var expectedLengthLong = (long)width * height * 4;
        if (expectedLengthLong >= Array.MaxLength)
        {
            warnings?.Add($"Image dimensions {width}x{height} are too large.");
            return null;
        }

        var expectedLength = (int)expectedLengthLong;
        // The cap sits one byte above the expected size, so an oversized stream shows up as a
        // length mismatch instead of being inflated to its end.
        var pixels = DecompressPixelData(dataBytes, expectedLength + 1L);
        if (pixels.Length != expectedLength)
        {
            warnings?.Add($"Image pixel buffer length {pixels.Length} does not match {width}x{height}x4.");
            // Surplus bytes are dropped and the image is kept, but a short buffer cannot fill
            // every pixel and is rejected.
            if (pixels.Length < expectedLength)
            {
                return null;
            }

            pixels = pixels.AsSpan(0, expectedLength).ToArray();
        }

        return new ScEmbeddedImage
        {
            Width = width,
            Height = height,
            RgbaPixels = pixels,
        };
    }

    public static byte[] EncodePng(ScEmbeddedImage image)
    {
        if (image?.RgbaPixels is null || image.Width <= 0 || image.Height <= 0)
        {
            return null;
        }

        // Pixels are read as unpremultiplied RGBA, so the row stride is width × 4 and matches the
        // buffer layout checked during decoding.
        var info = new SKImageInfo(image.Width, image.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
        using var data = SKData.CreateCopy(image.RgbaPixels);
        using var skImage = SKImage.FromPixels(info, data, info.RowBytes);
        if (skImage is null)
        {
            return null;
        }

        using var encoded = skImage.Encode(SKEncodedImageFormat.Png, 100);
        return encoded?.ToArray();
    }

    private static bool TryReadNsDictionary(NSArray objects, NSDictionary dict, out int width, out int height, out byte[] dataBytes)
    {
        width = height = 0;
        dataBytes = null;

        // Both parallel arrays must be present; otherwise nothing is read and the caller gets
        // null.
        if (dict.ObjectForKey("NS.keys") is not NSArray keys || dict.ObjectForKey("NS.objects") is not NSArray vals)
        {
            return false;
        }

        // Keys and values are matched by position and each is dereferenced through the object
        // table. Non-string keys and unknown names are skipped, and a repeated key overwrites the
        // earlier value.
        for (var i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is not NSString keyStr)
            {
                continue;
            }

            var value = ScCodeWindowPlistReader.Dereference(objects, vals[i]);
            switch (keyStr.Content)
            {
                case "width":
                    if (value is NSNumber widthNum)
                    {
                        width = widthNum.ToInt();
                    }
                    break;
                case "height":
                    if (value is NSNumber heightNum)
                    {
                        height = heightNum.ToInt();
                    }
                    break;
                case "data":
                    dataBytes = ExtractNsData(objects, value);
                    break;
            }
        }

        // Success needs positive dimensions and some data array; the caller still rejects an empty
        // one.
        return width > 0 && height > 0 && dataBytes is not null;
    }

    private static byte[] ExtractNsData(NSArray objects, NSObject value)
    {
        if (value is NSData direct)
        {
            return direct.Bytes;
        }

        if (value is not NSDictionary wrapper)
        {
            return null;
        }

        // The bytes may sit inline under NS.data or behind a UID into the object table; a UID past
        // the end of the table yields null.
        if (wrapper.ObjectForKey("NS.data") is NSData inner)
        {
            return inner.Bytes;
        }

        if (wrapper.ObjectForKey("NS.data") is UID uid && (int)uid.ToUInt64() < objects.Count &&
            objects[(int)uid.ToUInt64()] is NSData indirect)
        {
            return indirect.Bytes;
        }

        return null;
    }

    private static byte[] DecompressPixelData(byte[] data, long maxLength)
    {
        // Only data that starts with 0x78 and one of these second bytes is inflated as zlib.
        // Anything else is returned unchanged and treated as raw pixels.
        if (data.Length < 2 || data[0] != 0x78 || data[1] is not (0x9C or 0xDA or 0x01 or 0x5E))
        {
            return data;
        }

        using var input = new MemoryStream(data);
        using var zlib = new ZLibStream(input, CompressionMode.Decompress);
        using var output = new MemoryStream();
        var buffer = new byte[81920];
        int read;
        // Each read is limited to the bytes still allowed, so the output never grows beyond
        // maxLength even when the stream holds more.
        while (output.Length < maxLength &&
               (read = zlib.Read(buffer, 0, (int)Math.Min(buffer.Length, maxLength - output.Length))) > 0)
        {
            output.Write(buffer, 0, read);
        }

        return output.ToArray();
    }
}
