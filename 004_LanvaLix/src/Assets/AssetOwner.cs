/*
 * Records which owner an asset id belongs to and when that was last updated.
 */
using System;

namespace LanvaLix.Assets
{
    public class AssetOwner
    {
        public string AssetId { get; set; }           
        public DateTime Updated { get; set; }
        public OwnerRef Owner { get; set; }
    }   
}
