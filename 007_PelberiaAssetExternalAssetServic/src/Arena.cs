namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    /// <summary>
    /// An arena as listed by the arenas query.
    /// </summary>
    public class Arena
    {
        public long ArenaId { get; set; }

        public string Name { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public bool Inactive { get; set; }

        public bool CanSchedule { get; set; }
    }
}
