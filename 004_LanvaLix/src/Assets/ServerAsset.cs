/*
 * A video server as an ApiEntity: name and domain, public and internal IP addresses, last ping
 * time, OdsId and OdsVersion, and machine pool.
 */
using System;

namespace LanvaLix.Assets
{
    public class ServerAsset : ApiEntity
    {
        public string Name { get; set; }        
        public string Domain { get; set; }
        public string Ip { get; set; }
        public string IpInternal { get; set; }
        public DateTime Pinged { get; set; }
        public string OdsId { get; set; }        
        public string OdsVersion { get; set; }
        public string MachinePool { get; set; }
    }
}
