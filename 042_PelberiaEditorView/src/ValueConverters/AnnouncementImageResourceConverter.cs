/*
 * Converts an image name from a binding into a bitmap loaded from the application's avares
 * resources, one way only. A null, non-string or blank value selects the default image name. Any
 * failure to open or decode the named asset is logged and answered with the default image.
 */
using System;
using System.Globalization;
using System.IO;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Serilog;

namespace Pelberia.Editor.View.ValueConverters
{
    public class AnnouncementImageResourceConverter : IValueConverter
    {
        private const string DefaultImageName = "announcement.png";
        private const string ResourcePrefix = "avares://Pelberia/042_PelberiaEditorView/src/Resources/";

        /// <summary>
        /// Shared instance for use from markup; the converter holds no state, so one instance can
        /// serve every binding.
        /// </summary>
        public static AnnouncementImageResourceConverter Instance { get; } = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var imageName = value as string;
            if (string.IsNullOrWhiteSpace(imageName))
                imageName = DefaultImageName;

            Uri uri = new Uri(ResourcePrefix + imageName);

            try
            {
                using Stream assetStream = AssetLoader.Open(uri);
                return new Bitmap(assetStream);
            }
            catch (Exception ex)
            {
                // The failure is logged and the default image is loaded instead.
                Log.Warning(ex, "Cannot load announcement image resource: {ImageName}. Falling back to default image", imageName);
                using Stream defaultStream = AssetLoader.Open(new Uri(ResourcePrefix + DefaultImageName));
                // There is no further fallback: if the default asset cannot be opened either, that
                // exception propagates to the caller.
                return new Bitmap(defaultStream);
            }
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
