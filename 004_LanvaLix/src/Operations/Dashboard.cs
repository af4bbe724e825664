using System.Collections.Generic;
using LanvaLix.Operations.Containers;

namespace LanvaLix.Operations
{
    /// <summary>
    /// One dashboard covers a single data center and lists that data center's servers.
    /// </summary>
    public class Dashboard : ApiEntity
    {
        /// <summary>
        /// Gets or sets the data center of the dashboard.
        /// </summary>
        public string DataCenter { get; set; }

        /// <summary>
        /// Gets or sets server count of each containers within the data center.
        /// </summary>
        public List<Server> Server { get; set; }
    }
}
