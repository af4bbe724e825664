/*
 * Names a game by a string id, with an optional ExternalId enum whose only member is GameId.
 */
namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class GetGameDetailRequest
    {
        public string GameId { get; set; }

        public ExternalId? ExternalId { get; set; }
    }

    public enum ExternalId
    {
        GameId = 1,
    }
}
