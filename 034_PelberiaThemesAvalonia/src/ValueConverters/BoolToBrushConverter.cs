/*
 * Specializes the generic bool-to-value base for Avalonia IBrush results.
 */
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToBrushConverter : BoolToValueConverter<IBrush>;
