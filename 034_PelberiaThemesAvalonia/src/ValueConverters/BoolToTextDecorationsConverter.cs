/*
 * Specializes the generic bool-to-value base for TextDecorationCollection results.
 */
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToTextDecorationsConverter : BoolToValueConverter<TextDecorationCollection>;
