/*
 * A named, typed item with an open dictionary of extra values.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Editor
{
    public class GenericItem : ApiEntity
    {
        public string Name { get; set; }
        public GenericItemType Type { get; set; }
        public Dictionary<string, object> Extended { get; set; }
    }
}
