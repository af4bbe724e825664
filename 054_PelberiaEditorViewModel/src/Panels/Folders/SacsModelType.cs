namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// Used for replacing the sacs model type, based on "uid" response property with game type
/// </summary>
public enum SacsModelType
{
    /// <summary>
    /// Game held at an arena.
    /// </summary>
    Arena,
    /// <summary>
    /// Game held in a competition.
    /// </summary>
    Competition,
    /// <summary>
    /// Game held in a season.
    /// </summary>
    Season
}
