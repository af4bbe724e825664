/*
 * One track of a content group: an id, its angle and its list of asset references.
 */
using System.Collections.Generic;

namespace LanvaLix.Assets
{
    public class VideoTrack
    {
        public string Id { get; set; }
        public BasicMonikerRef Angle { get; set; }
        public List<AssetRef> Assets { get; set; }
    }
}
