/*
 * User control that shows a label and a value. Both are nullable strings held as styled
 * properties, so the XAML loaded in the constructor can bind to them.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Shared;

public class LabeledTagValue : UserControl
{
    public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<LabeledTagValue, string?>(nameof(Label));
    public static readonly StyledProperty<string?> ValueProperty = AvaloniaProperty.Register<LabeledTagValue, string?>(nameof(Value));

    public LabeledTagValue()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public string? Label
    {
        get { return GetValue(LabelProperty); }
        set { SetValue(LabelProperty, value); }
    }

    public string? Value
    {
        get { return GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
}
