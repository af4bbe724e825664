/*
 * Tag tree node linked to its parents and children by id lists, with a name and free-form extended
 * values.
 */
using System.Collections.Generic;

namespace LanvaLix.Editor {
    public class Node {

        public string Id { get; set; }

        public List<string> ParentIds { get; set; }

        public string Name { get; set; }

        public List<string> ChildIds { get; set; }

        public IDictionary<string, object> Extended { get; set; }
    }
}
