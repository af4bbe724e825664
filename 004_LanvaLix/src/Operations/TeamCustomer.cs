/*
 * A team with its id, name and league details, together with the list of contacts attached to it.
 */
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class TeamCustomer
    {
        public uint TeamIid { get; set; }

        public string TeamName { get; set; }

        public uint LeagueIid { get; set; }

        public string League { get; set; }

        public List<ContactInfo> Contacts { get; set; }
    }
}
