/*
 * Status of a game; Unknown is zero, so it is the default value.
 */
namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public enum GameStatus
    {
        Unknown = 0,

        Created = 1,

        EncodingScheduled = 2,

        EncodingProcessing = 3,

        Completed = 4,

        Failed = 5,
    }
}
