namespace TelvaRia.Core.ViewModels.Filters.Games
{
    /// <summary>
    /// Sets how the comparison game set is chosen from the main set.
    /// </summary>
    public enum ComparisonSelection
    {
        All,
        Opposite,
        Custom,

        // The names the comparison view's buttons use.
        Own = All,
        Opponent = Opposite
    }
}
