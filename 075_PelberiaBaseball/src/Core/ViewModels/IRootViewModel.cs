using Avalonia;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
///     defines the base contract for a root view model.
/// </summary>
public interface IRootViewModel : IRoutableViewModel
{
    /// <summary>
    ///     Gets a flag indicating if the view model is in full screen mode.
    /// </summary>
    bool IsFullScreen { get; }

    /// <summary>
    ///     Gets the minimum allowable width of the host window.
    /// </summary>
    public const double MinWindowWidth = 1024d;

    /// <summary>
    ///     Gets the minimum allowable height of the host window.
    /// </summary>
    public const double MinWindowHeight = 650d;

    /// <summary>
    ///     Gets the minimum allowable size of the host window.
    /// </summary>
    Size MinWindowSize => new(MinWindowWidth, MinWindowHeight);

    /// <summary>
    /// Receives the root view model that replaces this one.
    /// </summary>
    void OnNavigateTo(IRootViewModel nextViewModel);
    /// <summary>
    /// Receives the root view model this one replaces.
    /// </summary>
    void OnNavigateFrom(IRootViewModel previousViewModel);
}
