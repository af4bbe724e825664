/*
 * API form of an entity's endpoints: creation date, entity and sport iids, entity id and name,
 * with endpoints held as prioritized Endpoint objects rather than the plain strings in
 * EntityEndpoint.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Scraped.ConflictResolution
{
    public class EntityEndpointApi : ApiEntity
    {
        public DateTime CreationDate { get; set; }
        
        public uint Entity { get; set; }
        
        public uint SportIid { get; set; }
        
        public uint EntityIid { get; set; }
        
        public string EntityId { get; set; }
        
        public string Name { get; set; }
        
        public List<Endpoint> Endpoints { get; set; }
    }
}
