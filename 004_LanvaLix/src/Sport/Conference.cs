/*
 * Describes a conference under a league and sport, with short and full names and ids held by
 * outside sources.
 */
namespace LanvaLix.Sport
{
    using System.Collections.Generic;

    public class Conference : ApiEntity, ISportBound
    {
        public string Abbreviation { get; set; }
        public string Name { get; set; }
        public MonikerRef League { get; set; }
        public DocumentRef Sport { get; set; }
        public List<ExternalSourceId> ExternalSourceIds { get; set; }
    }
}
