namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    /// <summary>
    /// All is zero, so an unset value in a non-nullable field reads as All.
    /// </summary>
    public enum CompetitionType
    {
        All = 0,

        Games = 1,

        Practices = 2,

        Tests = 3,

        /// <summary>
        /// No competition type chosen: the games query then sends no type filter.
        /// </summary>
        Unknown = 4,

        MyEvents = 5,

        SynergyGames = 6,

        /// <summary>
        /// Competitions recorded by the KubeDev and PTZ capture cameras.
        /// </summary>
        KubeDev = 7,

        Ptz = 8,
    }
}
