/*
 * Holds a list of saved filters, which starts empty, under an id that JSON serialization leaves
 * out.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Configurations
{
    [Serializable]
    public class SavedFilters
    {
        [JsonIgnore]
        public EntityId Id { get; set; }

        public List<SavedFilter> Filters { get; set; } = new List<SavedFilter>();
    }
}
