using Pelberia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// The small turning indicator of the Editor's panels (a capture or game in progress): the
/// turning arc of <see cref="BusySpinner"/>.
/// </summary>
public class SpinningControl : BusySpinner
{
}
