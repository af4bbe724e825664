/*
 * Resolves which file path to load a configured image from, preferring its runtime path and
 * falling back to an image cache folder.
 */
using System.IO;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class ImageConfigurationExtensions
    {
        public static string GetRuntimeImagePath(this IImageConfiguration configuration)
        {
            // Whitespace runtime paths count as unset.
            return string.IsNullOrWhiteSpace(configuration.ImageRuntimePath)
                ? configuration.ImagePath
                : configuration.ImageRuntimePath;
        }

        public static string ResolveRuntimeImagePath(this IImageConfiguration configuration, string? imageCachePath)
        {
            var runtimePath = configuration.GetRuntimeImagePath();
            if (!string.IsNullOrWhiteSpace(runtimePath) && File.Exists(runtimePath))
            {
                return runtimePath;
            }

            // Uses ImagePath's file name, e.g. ImagePath a/logo.png and cache c give c/logo.png.
            var fileName = Path.GetFileName(configuration.ImagePath);
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(imageCachePath))
            {
                return runtimePath;
            }

            var candidatePath = Path.Combine(imageCachePath, fileName);
            // When no candidate exists, the unverified runtime path is returned.
            return File.Exists(candidatePath) ? candidatePath : runtimePath;
        }
    }
}
