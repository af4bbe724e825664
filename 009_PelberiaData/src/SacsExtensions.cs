/*
 * Converts the external asset GameStatus to SacsGameStatus by name, except that Unknown is treated
 * as Created.
 */
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using System;

namespace Pelberia.Data
{
    public static class SacsExtensions
    {
        public static SacsGameStatus ToSacsGameStatus(this GameStatus gameStatus)
        {
            switch (gameStatus)
            {
                // Unknown shares Created's branch, so the two cannot be told apart after
                // conversion.
                case GameStatus.Unknown:
                case GameStatus.Created:
                    return SacsGameStatus.Created;
                case GameStatus.EncodingScheduled:
                    return SacsGameStatus.EncodingScheduled;
                case GameStatus.EncodingProcessing:
                    return SacsGameStatus.EncodingProcessing;
                case GameStatus.Completed:
                    return SacsGameStatus.Completed;
                case GameStatus.Failed:
                    return SacsGameStatus.Failed;
                default:
                    // Any other value, such as an undefined number cast to GameStatus, throws
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(gameStatus), gameStatus, null);
            }
        }
    }
}
