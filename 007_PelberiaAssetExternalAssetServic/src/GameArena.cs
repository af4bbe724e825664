namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    /// <summary>
    /// The arena as nested inside a game.
    /// </summary>
    public class GameArena
    {
        public long ArenaId { get; set; }

        public string Name { get; set; }

        public string City { get; set; }

        public string Country { get; set; }
    }
}
