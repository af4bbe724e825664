using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;

using System;

namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// Pitch Legend Quantity Control.
/// </summary>
public partial class PitchLegendQuantityControl : UserControl
{
  private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

  #region Constructors
  /// <summary>
  /// Constructs a <see cref="PitchLegendQuantityControl"/> object.
  /// </summary>
  public PitchLegendQuantityControl()
  {
    // Loads the markup. The DataContext must be a sequence whose items expose Size, used as both
    // circle width and height, and Text, read by reflection.
    InitializeComponent();
  }
  #endregion

  #region Members
  /// <summary>
  /// Converts a <see cref="PitchLegendQuantityToRadius"/> value.
  /// </summary>
  public static readonly IValueConverter PitchLegendQuantityToRadius = new FuncValueConverter<Int32, Double>(value => value / 10.0);
  #endregion
}
