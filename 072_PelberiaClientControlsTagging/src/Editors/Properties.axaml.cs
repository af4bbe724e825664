/*
 * Code-behind for a user control whose visual content comes from its paired Avalonia XAML markup,
 * loaded when the control is constructed.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Logging;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Client.Controls.Tagging.Avalonia.Controls;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Client.Controls.Tagging.Editors;

public partial class Properties:UserControl
{
    /// <summary>
    /// Loads the markup for this instance; the constructor must call it, or the control has none of
    /// its markup-defined content.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public Properties()
    {
        this.InitializeComponent();
    }
}
