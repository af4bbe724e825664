/*
 * Builds a pitch list item in code as a horizontal panel: a 20×20 pitch icon, then a bold index
 * label. The icon's color comes from Model.PitchType and its execution state from
 * Model.PitchExecution. The label shows Model.DisplayIndex. Every path resolves against the item's
 * data context, so that context must expose Model as well as the two flags used for visibility.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Pelberia.Baseball.Controls;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatDetailsForBullpenControl : UserControl
{
    private static Control BuildPitchItem()
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };

        var icon = new PitchExecutionIcon
        {
            Height = 20d,
            Width = 20d
        };
        // The icon's color depends only on the pitch type, mapped to a brush by the converter; the
        // execution state drives a separate property.
        icon.Bind(TemplatedControl.ForegroundProperty, new Binding("Model.PitchType")
        {
            Converter = Converters.PitchTypeToBrushInSingleView
        });
        icon.Bind(PitchExecutionIcon.PitchExecutionProperty, new Binding("Model.PitchExecution"));
        panel.Children.Add(icon);

        var index = new TextBlock
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFFu),
            FontWeight = FontWeight.Bold,
            Foreground = new ImmutableSolidColorBrush(0xFF000000u),
            HorizontalAlignment = HorizontalAlignment.Right,
            Opacity = 0.8,
            VerticalAlignment = VerticalAlignment.Center
        };
        index.Bind(TextBlock.TextProperty, new Binding("Model.DisplayIndex"));

        // IsOrderVisible and IsHighlighted sit on the data context itself, not under Model, and
        // Converters.Or merges them into one IsVisible value for the label.
        var visibility = new MultiBinding
        {
            Converter = Converters.Or
        };
        visibility.Bindings.Add(new Binding { Path = "IsOrderVisible" });
        visibility.Bindings.Add(new Binding { Path = "IsHighlighted" });
        index.Bind(Visual.IsVisibleProperty, visibility);
        panel.Children.Add(index);

        return panel;
    }
}
