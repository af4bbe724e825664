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

        Unknown = 4,

        KubeDev = 5,

        Ptz = 6,

        MyEvents = 7,

        SynergyGames = 8,
    }
}
