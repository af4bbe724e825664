using System;
using System.Collections.Generic;
namespace LanvaLix.Encode
{
    /// <summary>
    /// Snapshot of one EC2 instance as a lookup reported it.
    /// </summary>
    public class AwsEc2InstanceInfo
    {
        /// <summary>
        /// Whether the instance is in a running state.
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// False when the lookup found no instance, in which case the other fields may be empty.
        /// </summary>
        public bool IsFound { get; set; }

        public string VpcID { get; set; }

        /// <summary>
        /// The ID of the instance.
        /// </summary>
        public string InstanceID { get; set; }

        /// <summary>
        /// The state of the instance, as a string value.
        /// </summary>
        public string InstanceState { get; set; }

        public string PlatformDetails { get; set; }

        /// <summary>
        /// The instace type.
        /// </summary>
        public string InstanceType { get; set; }

        /// <summary>
        /// [IPv4 only] The private IPv4 address assigned to the instance.
        /// </summary>
        public string PrivateIpAddress { get; set; }

        /// <summary>
        /// The public IPv4 address assigned to the instance, if applicable.
        /// </summary>
        public string PublicIpAddress { get; set; }

        /// <summary>
        /// The time the instance was launched.
        /// </summary>
        public DateTime LaunchTime { get; set; }

        /// <summary>
        /// A list of pairs rather than a dictionary, so a key can appear more than once.
        /// </summary>
        public List<KeyValuePair<string, string>> Tags { get; set; }
    }
}
