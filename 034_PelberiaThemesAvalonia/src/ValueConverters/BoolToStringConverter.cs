/*
 * Specializes the generic bool-to-value base for plain string results.
 */
namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToStringConverter : BoolToValueConverter<string>;
