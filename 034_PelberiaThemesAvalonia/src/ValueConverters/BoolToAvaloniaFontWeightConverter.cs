/*
 * Specializes the generic bool-to-value base for Avalonia FontWeight results.
 */
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToAvaloniaFontWeightConverter : BoolToValueConverter<global::Avalonia.Media.FontWeight>;
