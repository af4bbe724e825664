/*
 * One HLS variant: a URI plus nullable bandwidth and resolutions; IHLSProxy.SelectVariant picks
 * among these.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public class HLSVariantDescription
    {
        public string Uri { get; set; }

        public long? Bandwidth { get; set; }

        public int? ResolutionVertical { get; set; }

        public int? ResolutionHorizontal { get; set; }
    }
}
