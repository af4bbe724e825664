/*
 * Links an asset id to a game, keeping both a string GameId and a numeric BralavanGameId.
 */
namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class GameAsset
    {
        public string AssetId { get; set; }

        public string GameId { get; set; }

        public long BralavanGameId { get; set; }

        public string BralavanLabel { get; set; }

        public GameStatus Status { get; set; }
    }
}
