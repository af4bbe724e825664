using Avalonia;

namespace Pelberia.Themes.Avalonia.ValueConverters;

/// <summary>
/// Gives one corner radius for true and another for false (written in XAML as one number for all
/// corners).
/// </summary>
public class BoolToUniformCornerRadiusConverter : BoolToValueConverter<CornerRadius>;
