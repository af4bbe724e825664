/*
 * Derives view names from view-model types. For example, LoginViewModel becomes "Login", while
 * Tagging and TagQueryBuilder are fixed strings.
 */
using TelvaRia.Core.ViewModels;

namespace TelvaRia.Core.StateProviders;

public static class ApplicationViews
{
    /// <summary>
    /// Replace removes every occurrence of "ViewModel" in the name, not only a trailing one.
    /// </summary>
    public static string NameOf(Type viewModelType) => viewModelType.Name.Replace("ViewModel", "");

    public static string Login { get; } = nameof(LoginViewModel).Replace("ViewModel", "");
    public static string Multigame { get; } = nameof(MultigameViewModel).Replace("ViewModel", "");
    public static string Tagging { get; } = "Tagging";
    public static string TagQueryBuilder { get; } = "TagQueryBuilder";

    public static readonly List<Type> AvailableViews =
    [
        typeof(LoginViewModel),
        typeof(MultigameViewModel),
        typeof(AdvancedTaggingMainViewModel),
    ];
}
