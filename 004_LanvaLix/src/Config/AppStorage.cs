using System.Collections.Generic;

namespace LanvaLix.Config {

    /// <summary>
    /// Per-app stored data, keyed by app, directory and user.
    /// </summary>
    public class AppStorage : ApiEntity {

        /// <summary>
        /// Filter this by this property
        /// </summary>
        public ApplicationId Appid { get; set; }

        /// <summary>
        /// Payload stored as a string.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Filter this by this property as well
        /// </summary>
        public string Directoryname { get; set; }

        public string Userid { get; set; }

        public List<AppStoragePermission> Permissions { get; set; }
    }
}
