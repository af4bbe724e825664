namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    /// <summary>
    /// None is member zero and therefore the default value.
    /// </summary>
    public enum GamesGroupsViewMode
    {
        None,
        PerFilter,
        PerSeason
    }
}
