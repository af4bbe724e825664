namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// The the mode to display the single video with.
/// </summary>
public enum VideoMode
{
    /// <summary>
    /// Has no mode.
    /// </summary>
    None = -1,

    /// <summary>
    /// Both of the views are active. (a.k.a. Multiangle view, Dual view)
    /// </summary>
    Multiangle = 0,

    /// <summary>
    /// An ad-hoc view where the center and side cameras are shown, with side-camera above the center.
    /// </summary>
    SideBySide = 1
}
