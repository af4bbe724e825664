/*
 * Shape of a ready signal for assets: a playlist, a type, a numeric game id, a fixture id, a date
 * held as a string, and a list of ids keyed by provider.
 */
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class SacsAssetsReadySignal
    {
        public string Playlist { get; set; }
        public string Type { get; set; }
        public int Game_id { get; set; }
        public string Fixture_id { get; set; }
        public List<SacsExternalId> External_ids { get; set; }
        public string Date { get; set; }
    }

    public class SacsExternalId
    {
        /// <summary>
        /// Pairs a provider name with the id that provider uses.
        /// </summary>
        public string Provider { get; set; }
        public string Id { get; set; }
    }
}
