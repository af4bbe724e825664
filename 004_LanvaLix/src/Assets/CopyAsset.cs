/*
 * Request shape carrying a list of assets together with a custom User.
 */
using System.Collections.Generic;
using LanvaLix.Security;

namespace LanvaLix.Assets
{
    public class CopyAsset
    {
        public List<Asset> Assets { get; set; }
        public User CustomUser { get; set; }
    }
}
