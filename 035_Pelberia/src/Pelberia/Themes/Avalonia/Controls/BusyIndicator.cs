using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Wraps its content; while <see cref="IsBusy"/> is set the content is disabled and covered by a
/// dimming layer with a running progress bar.
/// </summary>
public class BusyIndicator : ContentControl
{
    public static readonly StyledProperty<bool> IsBusyProperty =
        AvaloniaProperty.Register<BusyIndicator, bool>(nameof(IsBusy));

    public BusyIndicator()
    {
        Template = new FuncControlTemplate<BusyIndicator>((owner, scope) => new Panel
        {
            Children =
            {
                new ContentPresenter
                {
                    Name = "PART_ContentPresenter",
                    [!ContentPresenter.ContentProperty] = owner[!ContentProperty],
                    [!ContentPresenter.ContentTemplateProperty] = owner[!ContentTemplateProperty],
                    [!IsEnabledProperty] = new Binding(nameof(IsBusy)) { Source = owner, Converter = BoolConverters.Not },
                }.RegisterInNameScope(scope),
                new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00)),
                    [!IsVisibleProperty] = owner[!IsBusyProperty],
                    Child = new ProgressBar
                    {
                        IsIndeterminate = true,
                        Width = 120,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                },
            },
        });
    }

    public bool IsBusy
    {
        get => GetValue(IsBusyProperty);
        set => SetValue(IsBusyProperty, value);
    }
}
