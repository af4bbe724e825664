namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    /// <summary>
    /// None is member zero and therefore the default value.
    /// </summary>
    public enum GamesGroupsViewMode
    {
        None,
        PerFilter,
        PerSeason,

        // The names of the view's toggle: the games of the filter, or of the whole season.
        Multi = PerFilter,
        Single = PerSeason
    }
}
