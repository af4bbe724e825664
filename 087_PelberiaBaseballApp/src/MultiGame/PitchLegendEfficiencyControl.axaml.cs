using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;

using Pelberia.Baseball.Resources.Core;

using System;

namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// Pitch Legend Efficiency Control.
/// </summary>
public partial class PitchLegendEfficiencyControl : UserControl
{
  private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

  #region Constructors
  /// <summary>
  /// Constructs a <see cref="PitchLegendEfficiencyControl"/> object.
  /// </summary>
  public PitchLegendEfficiencyControl()
  {
    // Loads the markup. The DataContext itself is the item list, and each item becomes one
    // swatch's Fill, laid out left to right between the Low and High labels.
    InitializeComponent();
  }
  #endregion

  #region Members
  /// <summary>
  /// Converts a <see cref="PitchLegendEfficiencyToColor"/> value.
  /// </summary>
  public static readonly IValueConverter PitchLegendEfficiencyToColor
    = new FuncValueConverter<String?, IBrush?>(value => String.IsNullOrEmpty(value) ? null : new SolidColorBrush(Color.Parse(value)));
  #endregion
}
