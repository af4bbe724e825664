using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Baseball.App;

/// <summary>
/// The inline-if converter of the bullpen at-bat details view: a bool picks its TrueValue or FalseValue.
/// </summary>
public class IIFConverter : BoolToValueConverter<object>;
