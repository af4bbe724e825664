/*
 * Reference to an asset document, adding its asset id, duration and hosting server.
 */
using System;

namespace LanvaLix.Assets
{
    public class AssetRef : DocumentRef
    {
        public string AssetId { get; set; }
        public TimeSpan Length { get; set; }
        public ServerAssetRef Server { get; set; }
    }
}
