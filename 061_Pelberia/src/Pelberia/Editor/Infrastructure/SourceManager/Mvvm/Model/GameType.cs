namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

/// <summary>
/// specifies the game type.
/// </summary>
public enum GameType : ushort
{
    /// <summary>
    /// The game type is not set.
    /// </summary>
    NotSet = 0,
    
    /// <summary>
    /// The game type is practice.
    /// </summary>
    Practice = 1,
    
    /// <summary>
    /// The game type is exhibition.
    /// </summary>
    Exhibition = 2,
    
    /// <summary>
    /// The game type is official.
    /// </summary>
    Official = 3,
    Basketball = 4,
    Hockey = 5,
    Soccer = 6,
    UnknownFilmRoom = 7
}
