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
    public static IBitmap BitmapFromResource(string uri)
    {
        // Throws on a null dereference if no asset loader is registered with the locator.
        var assetLoader = AvaloniaLocator.Current.GetService<IAssetLoader>()!;
        // The uri must be absolute, since the Uri constructor rejects relative strings.
        return new Bitmap(assetLoader.Open(new Uri(uri)));
    }
}
