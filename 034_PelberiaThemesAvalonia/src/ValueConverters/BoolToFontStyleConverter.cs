/*
 * Specializes the generic bool-to-value base for Avalonia FontStyle results.
 */
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToFontStyleConverter : BoolToValueConverter<global::Avalonia.Media.FontStyle>;
