/*
 * Avalonia user control whose constructor loads its XAML markup; the class adds no logic of its
 * own.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Pelberia.Editor.View.Controls;

public class LocalDbBrokenIndicator : UserControl
{
    public LocalDbBrokenIndicator()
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
