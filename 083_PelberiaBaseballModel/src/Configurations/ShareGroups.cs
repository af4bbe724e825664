/*
 * Names groups of team ids; the ShareGroups container keeps them in a list that starts empty, with
 * an id left out of JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Configurations
{
    public class ShareGroup
    {
        public string Name { get; set; }

        public string[] TeamIds { get; set; }
    }

    public class ShareGroups
    {
        [JsonIgnore]
        public EntityId Id { get; set; }

        public List<ShareGroup> Groups { get; set; } = new List<ShareGroup>();
    }
}
