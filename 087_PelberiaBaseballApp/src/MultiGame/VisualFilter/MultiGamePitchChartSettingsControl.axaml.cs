/*
 * Avalonia user control whose constructor loads its paired XAML markup, building its visual
 * content.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter;

public sealed class MultiGamePitchChartSettingsControl : UserControl
{
    public MultiGamePitchChartSettingsControl()
    {
        InitializeComponent();
    }
    
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
