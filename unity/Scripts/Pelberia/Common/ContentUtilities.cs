using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>Texture work for thumbnails: what the screen shows in a rectangle, cropping and scaling.</summary>
    public static class ContentUtilities
    {
        /// <summary>The screen's pixels in the rectangle, scaled to width × height.</summary>
        public static Texture2D TakeScreenshotOfRect(Rect rect, int width, int height)
        {
            var screenshot = new Texture2D(Mathf.Max(1, (int)rect.width), Mathf.Max(1, (int)rect.height), TextureFormat.RGB24, false);
            screenshot.ReadPixels(rect, 0, 0);
            screenshot.Apply();
            if (screenshot.width == width && screenshot.height == height)
                return screenshot;
            return ScaleTexture(screenshot, width, height);
        }

        /// <summary>
        /// Cuts the texture down to the area from (x, y) to (width, height) of the rectangle, which
        /// holds the area's end corner rather than its size, and gives the same texture back.
        /// </summary>
        public static Texture2D CropTextureInPlace(Texture2D texture, Rect area)
        {
            int xStart = Mathf.Clamp((int)area.x, 0, texture.width);
            int yStart = Mathf.Clamp((int)area.y, 0, texture.height);
            int xEnd = Mathf.Clamp((int)area.width, xStart, texture.width);
            int yEnd = Mathf.Clamp((int)area.height, yStart, texture.height);
            int w = Mathf.Max(1, xEnd - xStart);
            int h = Mathf.Max(1, yEnd - yStart);

            var pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    pixels[y * w + x] = texture.GetPixel(xStart + x, yStart + y);
            texture.Reinitialize(w, h);
            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>A new texture of the given size, each pixel taken from the nearest one of the source.</summary>
        public static Texture2D ScaleTexture(Texture2D source, int width, int height)
        {
            var scaled = new Texture2D(width, height, TextureFormat.RGB24, false);
            var pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    pixels[y * width + x] = source.GetPixel(x * source.width / width, y * source.height / height);
            scaled.SetPixels(pixels);
            scaled.Apply();
            return scaled;
        }
    }
}
