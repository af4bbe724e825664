/*
 * Extension helpers: a login shortcut and the mapping from an aggregate root to the main screen
 * that shows it.
 */
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.App;

public static class ApplicationExtensions
{
    /// <summary>
    /// The callback returns the state unchanged, so the result is exactly what Login produces.
    /// </summary>
    public static Task<ApplicationState> Login(this IApplicationControllerBase @this, bool rememberMe) =>
        @this.Login(rememberMe, state => Task.FromResult(state));

    /// <summary>
    /// Only None, Game and PracticeSession are mapped; any other value throws.
    /// </summary>
    public static MainScreenViewType GetMainScreen(this AggregateRootType aggRootType) =>
        aggRootType switch
        {
            AggregateRootType.None => MainScreenViewType.None,
            AggregateRootType.Game => MainScreenViewType.GameSelection,
            AggregateRootType.PracticeSession => MainScreenViewType.Practice,
            _ => throw new NotSupportedException<AggregateRootType>(aggRootType)
        };

    /// <summary>
    /// A null root returns defaultValue; a non-null root maps through its AggregateRootType.
    /// </summary>
    public static MainScreenViewType GetMainScreen(this IAggregateRoot? aggRoot,
        MainScreenViewType defaultValue = MainScreenViewType.None) =>
        aggRoot != null ? aggRoot.AggregateRootType.GetMainScreen() : defaultValue;
}
