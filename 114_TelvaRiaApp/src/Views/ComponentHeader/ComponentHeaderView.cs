/*
 * A header control that loads its XAML layout and exposes right-side content, plus a data template
 * for that content, as styled properties for the host to fill.
 */
namespace TelvaRia.App.Views.ComponentHeader;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;
using System.Runtime.InteropServices;

public class ComponentHeaderView : UserControl
{
    public static readonly StyledProperty<IDataTemplate> RightSideContentTemplateProperty =
            AvaloniaProperty.Register<ComponentHeaderView, IDataTemplate>(nameof(RightSideContentTemplate));

    public static readonly StyledProperty<object> RightSideContentProperty =
        AvaloniaProperty.Register<ComponentHeaderView, object>(nameof(RightSideContent));

    /// <summary>
    /// Computed on every read: 40 when running on macOS, 43 on any other operating system.
    /// </summary>
    public static double CollapsedFiltersMaxHeight => (RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? 40 : 43);

    public ComponentHeaderView()
    {
        this.InitializeComponent();
    }

    public IDataTemplate RightSideContentTemplate
    {
        get => GetValue(RightSideContentTemplateProperty);
        set => SetValue(RightSideContentTemplateProperty, value);
    }

    public object RightSideContent
    {
        get => GetValue(RightSideContentProperty);
        set => SetValue(RightSideContentProperty, value);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
