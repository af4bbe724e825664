/*
 * Single-type shorthand that passes T as both type arguments of the two-parameter base.
 */
namespace Pelberia.Themes.Avalonia.ValueConverters;

public class BoolToValueConverter<T> : BoolToValueConverter<T, T> where T : notnull;
