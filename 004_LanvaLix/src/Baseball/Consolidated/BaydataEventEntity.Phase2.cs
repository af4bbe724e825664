/*
 * Carries an event's id and Iid, its game id, video group, data source, sport reference and event
 * type; it holds no timing fields of its own.
 */
using LanvaLix.Assets;

namespace LanvaLix.Baseball.Consolidated
{
    public class EventEntityWithTimingResponse
    {
        public string Id { get; set; }
        public uint Iid { get; set; }
        public string GameId { get; set; }

        public Source.VideoGroup VideoGroup { get; set; }

        public Source.Datasource Datasource { get; set; }

        public DocumentRef Sport { get; set; }

        public Source.EventType EventType { get; set; }
    }
}
