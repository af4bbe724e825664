/*
 * A user control built from its markup that exposes one nullable brush as an Avalonia styled
 * property, so styles and bindings can set it.
 */
using System.Diagnostics.CodeAnalysis;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Pelberia.Client.Controls.Tagging.Components;

/// <summary>
/// Interaction logic for Header.axaml
/// </summary>
public partial class Header : UserControl
{
  public static readonly StyledProperty<IBrush?> ToolButtonSelectionBrushProperty = AvaloniaProperty.Register<Header, IBrush?>(nameof(ToolButtonSelectionBrush));
  public Header()
  {
    InitializeComponent();
  }

  /// <summary>
  /// Reads and writes go through the registered styled property rather than a field, so values from
  /// styles or bindings take effect; unset, it returns null.
  /// </summary>
  public IBrush? ToolButtonSelectionBrush { get => GetValue(ToolButtonSelectionBrushProperty); set => SetValue(ToolButtonSelectionBrushProperty, value); }
}
