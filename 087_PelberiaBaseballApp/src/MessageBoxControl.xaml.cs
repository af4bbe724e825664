/*
 * Code-behind for a message box control that loads its XAML on construction and exposes an
 * icon-to-bitmap converter.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.App;

public sealed partial class MessageBoxControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Maps the four named MessageIcon values to resource names for ResourceBitmapConverter; any
    /// other value maps to an empty string.
    /// </summary>
    public static IValueConverter MessageIconToImage { get; } = new ResourceBitmapConverter<MessageIcon>(value => value switch
    {
        MessageIcon.Error => "Error",
        MessageIcon.Question => "Question",
        MessageIcon.Warning => "Warning",
        MessageIcon.Information => "Information",
        _ => string.Empty,
    });

    public MessageBoxControl()
    {
        InitializeComponent();
    }
}
