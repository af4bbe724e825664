/*
 * Describes a division placed under both a conference and a league within a sport, with short and
 * full names and ids held by outside sources.
 */
namespace LanvaLix.Sport
{
    using System.Collections.Generic;

    public class Division : ApiEntity, ISportBound
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public MonikerRef Conference { get; set; }
        public MonikerRef League { get; set; }
        public DocumentRef Sport { get; set; }
        public List<ExternalSourceId> ExternalSourceIds { get; set; }
    }
}
