/*
 * Groups the parameter shapes for encoding: where an asset's files are stored, and the delivery
 * and operations data sent when an encode starts and when it ends.
 */
using System;
namespace LanvaLix.Encode
{
    /// <summary>
    /// Only this class keys the asset by Guid; the parameter classes below carry AssetId as a
    /// string.
    /// </summary>
    public class AssetStorageLocation
    {
        public Guid AssetId { get; set; }
        public string AssetsPath { get; set; }
        public string Datacenter { get; set; }
        public string NetworkName { get; set; }
        public string NetworkPath { get; set; }
        public string Path { get; set; }
    }

    public class EncodeEndParametersDelivery
    {
        public string AssetId { get; set; }
        public string Datacenter { get; set; }

        public string Path { get; set; }
    }

    /// <summary>
    /// End-of-encode operations data reports success against the operations job id.
    /// </summary>
    public class EncodeEndParametersOperations
    {
        public bool EncodeSucceeded { get; set; }
        public string OperationsJobId { get; set; }
    }

    public class EncodeStartParametersDelivery
    {
        public string AssetId { get; set; }
        public string Datacenter { get; set; }

        /// <summary>
        /// Path to the storage where the encoder job will operate
        /// </summary>
        public string Path { get; set; }
    }

    public class EncodeStartParametersOperations
    {
        public string AssetId { get; set; }
        public string OperationsJobId { get; set; }
    }
}
