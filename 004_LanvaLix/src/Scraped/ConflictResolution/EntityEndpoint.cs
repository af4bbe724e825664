/*
 * Lists endpoint strings for one entity by id, iid and name; Endpoint pairs a string value with an
 * integer priority.
 */
using System.Collections.Generic;

namespace LanvaLix.Scraped.ConflictResolution
{
    public class EntityEndpoint
    {
        public uint EntityIid { get; set; }
        
        public string EntityId { get; set; }

        public string Name { get; set; }

        public List<string> Endpoints { get; set; }
    }

    public class Endpoint
    {
        public int Priority { get; set; }
        
        public string Value { get; set; }
    }
}
