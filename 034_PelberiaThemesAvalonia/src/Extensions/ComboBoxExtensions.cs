using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Templates;

namespace Pelberia.Themes.Avalonia.Extensions;

public static class ComboBoxExtensions
{
    /// <summary>
    /// Attached properties read by the ComboBox theme: a label and an appended element, each with
    /// its own template and visibility flag.
    /// </summary>
    public static readonly AttachedProperty<DataTemplate> LabelTemplateProperty = AvaloniaProperty.RegisterAttached<ComboBox, DataTemplate>
        ("LabelTemplate", typeof(ComboBox));

    public static DataTemplate GetLabelTemplate(ComboBox control)
    {
        return control.GetValue(LabelTemplateProperty);
    }

    public static void SetLabelTemplate(ComboBox control, DataTemplate value)
    {
        control.SetValue(LabelTemplateProperty, value);
    }

    /// <summary>
    /// Label content rendered through LabelTemplate.
    /// </summary>
    public static readonly AttachedProperty<object?> LabelProperty = AvaloniaProperty.RegisterAttached<ComboBox, object?>
        ("Label", typeof(ComboBox));

    public static object? GetLabel(ComboBox control)
    {
        return control.GetValue(LabelProperty);
    }

    public static void SetLabel(ComboBox control, object? value)
    {
        control.SetValue(LabelProperty, value);
    }

    /// <summary>
    /// Defaults to false, so the label stays hidden until set.
    /// </summary>
    public static readonly AttachedProperty<bool> IsLabelVisibleProperty = AvaloniaProperty.RegisterAttached<ComboBox, bool>
        ("IsLabelVisible", typeof(ComboBox));

    public static void SetIsLabelVisible(ComboBox obj, bool value)
    {
        obj.SetValue(IsLabelVisibleProperty, value);
    }

    public static bool GetIsLabelVisible(ComboBox obj)
    {
        return obj.GetValue(IsLabelVisibleProperty);
    }

    public static readonly AttachedProperty<DataTemplate> AppendTemplateProperty = AvaloniaProperty.RegisterAttached<ComboBox, DataTemplate>
        ("AppendTemplate", typeof(ComboBox));

    public static DataTemplate GetAppendTemplate(ComboBox control)
    {
        return control.GetValue(AppendTemplateProperty);
    }

    public static void SetAppendTemplate(ComboBox control, DataTemplate value)
    {
        control.SetValue(AppendTemplateProperty, value);
    }

    /// <summary>
    /// Content placed after the ComboBox, rendered through AppendTemplate.
    /// </summary>
    public static readonly AttachedProperty<object?> AppendProperty = AvaloniaProperty.RegisterAttached<ComboBox, object?>
        ("Append", typeof(ComboBox));

    public static object? GetAppend(ComboBox control)
    {
        return control.GetValue(AppendProperty);
    }

    public static void SetAppend(ComboBox control, object? value)
    {
        control.SetValue(AppendProperty, value);
    }

    /// <summary>
    /// Defaults to false, so the appended content stays hidden until set.
    /// </summary>
    public static readonly AttachedProperty<bool> IsAppendVisibleProperty = AvaloniaProperty.RegisterAttached<ComboBox, bool>
        ("IsAppendVisible", typeof(ComboBox));

    public static void SetIsAppendVisible(ComboBox obj, bool value)
    {
        obj.SetValue(IsAppendVisibleProperty, value);
    }

    public static bool GetIsAppendVisible(ComboBox obj)
    {
        return obj.GetValue(IsAppendVisibleProperty);
    }
}
