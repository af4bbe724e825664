/*
 * Reports a watched video by possession event and customer, naming the asset by an optional
 * numeric id or a string id, plus a source.
 */
namespace LanvaLix.Editor {

    public class ReportVideoWatchedRequest {
        public uint PossessionEventId { get; set; }
        public uint CustomerId { get; set; }
        public uint? AwareAssetId { get; set; }
        public string HyperAssetId { get; set; }
        public string Source { get; set; }

    }
}
