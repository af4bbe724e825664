/*
 * Reference to a tagging template that carries its title, owner, created and updated times, and a
 * system flag.
 */
using System;

namespace LanvaLix.Config {

    public class TaggingTemplateRef : DocumentRef {
        public string Title { get; set; }
        public Security.UserRef Owner { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public bool IsSystem { get; set; }
    }

}
