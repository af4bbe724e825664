/*
 * Describes a league within a sport, with names, sort order and settings. Ids from outside systems
 * are kept in a list, and one more sits in its own external id object.
 */
namespace LanvaLix.Sport
{
    using System.Collections.Generic;

    public class League : ApiEntity, ISportBound
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public int Order { get; set; }
        public Settings Settings { get; set; }
        public DocumentRef Sport { get; set; }
        public LeagueExternalId ExternalId { get; set; }

        public List<ExternalSourceId> ExternalSourceIds { get; set; }
    }

    public class LeagueExternalId
    {
        public string AtriumOrganizationId { get; set; }
    }
}
