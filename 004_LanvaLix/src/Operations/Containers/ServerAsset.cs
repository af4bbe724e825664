/*
 * A container for a server machine: its domain, public and internal IP, last ping time, OdsId and
 * OdsVersion, and machine pool.
 */
using System;

namespace LanvaLix.Operations.Containers
{
    public class ServerAsset : Container
    {
        public string Domain { get; set; }

        public string Ip { get; set; }

        public string IpInternal { get; set; }

        public DateTime Pinged { get; set; }

        public string OdsId { get; set; }

        public string OdsVersion { get; set; }

        public string MachinePool { get; set; }
    }
}
