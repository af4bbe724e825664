/*
 * A running encode instance: creation time, SDK and manager versions, URL and port, machine
 * address and name, and temperature.
 */
using System;
namespace LanvaLix.Encode
{
    public class EncodeInstance : ApiEntity
    {
        public DateTime Created { get; set; }
        public string VidsdkVersion { get; set; }
        public string ManagerVersion { get; set; }
        public string InstanceUrl { get; set; }
        public uint InstancePort { get; set; }
        public string MachineIP { get; set; }
        public string MachineName { get; set; }
        public InstanceTemperature Temperature { get; set; }
    }
}
