namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    /// <summary>
    /// A team as nested inside games and schedulable seasons.
    /// </summary>
    public class Team
    {
        public long TeamId { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string FullName { get; set; }
    }
}
