using Humanizer;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

namespace Pelberia.Editor.ViewModel.Panels;

public static class GameTypeExtensions
{
    /// <summary>The game type as the menus show it, e.g. UnknownFilmRoom gives "Unknown Film Room".</summary>
    public static string GetHumanReadableString(this GameType gameType) => gameType.ToString().Humanize(LetterCasing.Title);
}
