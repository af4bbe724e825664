/*
 * Carries the values for creating a game; season, arena and the three times are non-nullable value
 * types, so they always hold a value, while either team id may be null.
 */
using System;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class CreateGameRequest
    {
        public long SeasonId { get; set; }

        public long ArenaId { get; set; }

        public DateTime OfficialTime { get; set; }

        public DateTime StartRecording { get; set; }

        public DateTime StopRecording { get; set; }

        public string AltTitle { get; set; }

        public long? HomeTeamId { get; set; }

        public string HomeTeamColor { get; set; }

        public long? GuestTeamId { get; set; }

        public string GuestTeamColor { get; set; }
    }
}
