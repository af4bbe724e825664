/*
 * Defines an Avalonia user control whose code-behind loads its XAML and exposes static converters
 * for bindings. The converters turn cache flags and byte counts into localized button text, a
 * title and a size message. Byte counts are humanized, rounded to one decimal and formatted into
 * resource strings.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Controls.Converters;

namespace Pelberia.Baseball.App;

public sealed partial class VideoCacheControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Loading the XAML here gives the control its content; without it the control stays empty.
    /// </summary>
    public VideoCacheControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// True selects the RemoveFiles text; false selects DeleteAll.
    /// </summary>
    public static IValueConverter ContentConverter { get; } = new FuncValueConverter<bool, string>(overlimit =>
        overlimit
            ? Pelberia.Baseball.Resources.Core.Master.RemoveFiles
            : Pelberia.Baseball.Resources.Core.Master.DeleteAll);

    /// <summary>
    /// Bound values map by position to size, low-limit flag, low cache size and over-limit flag.
    /// The low-limit flag is checked first, so it wins over over-limit. Only the over-limit message
    /// also shows the low cache size.
    /// </summary>
    public static IMultiValueConverter SizeCacheToStringConverter { get; } =
        new FuncValuesConverter<long, bool, long, bool, string>((size, isLowLimitOpen, lowCacheSize, overLimit) =>
        {
            // For example, 1572864 bytes becomes the value 1.5 with the symbol MB.
            var cacheSize = Humanizer.ByteSizeExtensions.Bytes(size);
            var cacheLowSize = Humanizer.ByteSizeExtensions.Bytes(lowCacheSize);

            if (isLowLimitOpen)
            {
                return string.Format(
                    Pelberia.Baseball.Resources.Core.Master.LimitCache,
                    Math.Round(cacheSize.LargestWholeNumberValue, 1),
                    cacheSize.LargestWholeNumberSymbol);
            }
            if (overLimit)
            {
                return string.Format(
                    Pelberia.Baseball.Resources.Core.Master.InfoCache,
                    Math.Round(cacheSize.LargestWholeNumberValue, 1),
                    cacheSize.LargestWholeNumberSymbol,
                    Math.Round(cacheLowSize.LargestWholeNumberValue, 1),
                    cacheLowSize.LargestWholeNumberSymbol);
            }
            return string.Format(
                Pelberia.Baseball.Resources.Core.Master.CacheSize,
                Math.Round(cacheSize.LargestWholeNumberValue, 1),
                cacheSize.LargestWholeNumberSymbol);
        });

    /// <summary>
    /// True picks the FreeUpDiskSpace title; false picks RemoveTemporaryVideoFiles.
    /// </summary>
    public static IValueConverter TitleConverter { get; } = new FuncValueConverter<bool, string>(isLowLimitVisible =>
        isLowLimitVisible ? Pelberia.Baseball.Resources.Core.Master.FreeUpDiskSpace : Pelberia.Baseball.Resources.Core.Master.RemoveTemporaryVideoFiles);
}
