/*
 * Update input for a game: unlike CreateGameRequest, the times are nullable and GameId is the only
 * non-nullable value, so any other field can be left unset.
 */
using System;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class UpdateGameRequest
    {
        public long GameId { get; set; }

        public DateTime? OfficialTime { get; set; }

        public DateTime? StartRecording { get; set; }

        public DateTime? StopRecording { get; set; }

        public string AltTitle { get; set; }

        public long? HomeTeamId { get; set; }

        public string HomeTeamColor { get; set; }

        public long? GuestTeamId { get; set; }

        public string GuestTeamColor { get; set; }
    }
}
