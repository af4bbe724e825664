using System;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace TelvaRia.Controls.HeatMap;

internal static class BitmapHelper
{
    /// <summary>
    ///     Opens a bitmap from Resource path.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <returns> The bitmap </returns>
    public static Bitmap BitmapFromResource(string uri)
    {
        // The uri must be absolute, since the Uri constructor rejects relative strings.
        return new Bitmap(AssetLoader.Open(new Uri(uri)));
    }
}
