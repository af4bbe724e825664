using System;

namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    /// <summary>
    /// The season as nested inside a game.
    /// </summary>
    public class Season
    {
        public long SeasonId { get; set; }

        public string Name { get; set; }

        public string CompetitionName { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
