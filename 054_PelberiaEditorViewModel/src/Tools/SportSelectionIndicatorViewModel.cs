/*
 * Holds the bindable sport name, icon resource name and icon-allowed flag for a sport indicator,
 * plus an open command.
 */
using Pelberia.Editor.ViewModel.Abstract;

using System.Windows.Input;

using ReactiveUI.SourceGenerators;

namespace Pelberia.Editor.ViewModel.Tools;

public partial class SportSelectionIndicatorViewModel : ReactiveViewModel
{
    [Reactive]
    public partial string? Sport { get; set; }

    [Reactive]
    public partial string? SportIconResourceName { get; set; }

    [Reactive]
    public partial bool IsIconAllowed { get; set; }

    /// <summary>
    /// Plain property, so reassigning it raises no change notification.
    /// </summary>
    public ICommand? OpenCommand { get; set; }
}
