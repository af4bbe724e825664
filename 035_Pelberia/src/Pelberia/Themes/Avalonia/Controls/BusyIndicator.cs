using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Themes.Avalonia.Effects;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Wraps its content; while <see cref="IsBusy"/> is set the content is disabled and covered by a
/// dimming layer with a running progress bar and the <see cref="Description"/>; the content under
/// the cover is drawn with the <see cref="CustomEffect"/>.
/// </summary>
public class BusyIndicator : ContentControl
{
    public static readonly StyledProperty<bool> IsBusyProperty =
        AvaloniaProperty.Register<BusyIndicator, bool>(nameof(IsBusy));

    public static readonly StyledProperty<ImageEffect> CustomEffectProperty =
        AvaloniaProperty.Register<BusyIndicator, ImageEffect>(nameof(CustomEffect), ImageEffect.None);

    public static readonly StyledProperty<string?> DescriptionProperty =
        AvaloniaProperty.Register<BusyIndicator, string?>(nameof(Description));

    private static readonly IMultiValueConverter EffectWhileBusy = new FuncMultiValueConverter<object?, ImageEffect>(
        values => values.ToList() is [bool isBusy, ImageEffect effect] && isBusy ? effect : ImageEffect.None);

    public BusyIndicator()
    {
        Template = new FuncControlTemplate<BusyIndicator>((owner, scope) => new Panel
        {
            Children =
            {
                new BlurBorder
                {
                    [!BlurBorder.CustomEffectProperty] = new MultiBinding
                    {
                        Converter = EffectWhileBusy,
                        Bindings =
                        {
                            new Binding(nameof(IsBusy)) { Source = owner },
                            new Binding(nameof(CustomEffect)) { Source = owner },
                        },
                    },
                    Child = new ContentPresenter
                    {
                        Name = "PART_ContentPresenter",
                        [!ContentPresenter.ContentProperty] = owner[!ContentProperty],
                        [!ContentPresenter.ContentTemplateProperty] = owner[!ContentTemplateProperty],
                        [!IsEnabledProperty] = new Binding(nameof(IsBusy)) { Source = owner, Converter = BoolConverters.Not },
                    }.RegisterInNameScope(scope),
                },
                new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00)),
                    [!IsVisibleProperty] = owner[!IsBusyProperty],
                    Child = new StackPanel
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        Children =
                        {
                            new ProgressBar
                            {
                                IsIndeterminate = true,
                                Width = 120,
                            },
                            new TextBlock
                            {
                                HorizontalAlignment = HorizontalAlignment.Center,
                                [!TextBlock.TextProperty] = owner[!DescriptionProperty],
                                [!IsVisibleProperty] = new Binding(nameof(Description)) { Source = owner, Converter = StringConverters.IsNotNullOrEmpty },
                            },
                        },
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

    public ImageEffect CustomEffect
    {
        get => GetValue(CustomEffectProperty);
        set => SetValue(CustomEffectProperty, value);
    }

    public string? Description
    {
        get => GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
}
