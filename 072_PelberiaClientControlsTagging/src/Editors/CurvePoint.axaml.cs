/*
 * Code-behind for a user control with no logic of its own; its content comes entirely from the
 * matching XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Behaviors.Validation;

namespace Pelberia.Client.Controls.Tagging.Editors;

public partial class CurvePoint : UserControl
{
    /// <summary>
    /// Builds this control's children from that markup, so they exist only after the constructor's
    /// call.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public CurvePoint()
    {
        InitializeComponent();
    }
}
