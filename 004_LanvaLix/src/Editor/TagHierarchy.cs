/*
 * Named tag tree for a sport, made of nodes, with extended values, an order value and a flag for
 * team events.
 */
using System.Collections.Generic;

namespace LanvaLix.Editor {

    public class TagHierarchy : ApiEntity {
        public string Name { get; set; }
        /// <summary>
        /// Nodes link to each other through their ParentIds and ChildIds lists rather than by
        /// nesting.
        /// </summary>
        public List<Node> Nodes { get; set; }
        public DocumentRef Sport { get; set; }

        /// <summary> Used for game specific tags </summary>
        public IDictionary<string, object> Extended { get; set; }

        public int Order { get; set; }

        public bool HasTeamEvents { get; set; }

    }
}
