using System;

namespace LanvaLix.Config {

    /// <summary>
    /// A user's or system tagging template for a team.
    /// </summary>
    public class TaggingTemplate : ApiEntity {
        public Security.UserRef UserOwner { get; set; }

        public string Title { get; set; }
        public MonikerRef Team { get; set; }
        public DateTime Created { get; set; }

        // Token and node configuration in a serialized JSON format.
        public string Data { get; set; }
        public bool IsSystem { get; set; }
    }

}
