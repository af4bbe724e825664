/*
 * Narrows an HLS master playlist in place to the one variant whose declared bandwidth is closest
 * to a target. Each variant is copied into a description that maps back to it. The closest
 * description is picked, and Variants becomes a one-element list holding the matching variant. The
 * VideoQuality overload uses the enum's numeric value as the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Media.Formats.HLS;

namespace Pelberia.Asset.DownloadClient
{
    public class HLSVariantDescription
    {
        public string Uri { get; set; }
        public long? Bandwidth { get; set; }
        public int? ResolutionVertical { get; set; }
        public int? ResolutionHorizontal { get; set; }
    }

    public static class HLSMasterPlaylistEx
    {
        public static HLSMasterPlaylist ApplyVideoQualityFilter(this HLSMasterPlaylist masterManifest, VideoQuality quality)
        {
            return ApplyVideoQualityFilter(masterManifest, (int)quality);
        }
        
        public static HLSMasterPlaylist ApplyVideoQualityFilter(this HLSMasterPlaylist masterManifest, int desiredBandwidth)
        {
            var root = masterManifest.Variants.ToList();

            // Keys are the description instances, which have no Equals override, so variants with
            // identical fields still get separate entries.
            var descriptionToVariantMap = new Dictionary<HLSVariantDescription, HLSVariant>();
            foreach (var data in root)
            {
                var description = new HLSVariantDescription
                {
                    Uri = data.Uri,
                    Bandwidth = data.Bandwidth,
                    ResolutionHorizontal = data.ResolutionHorizontal,
                    ResolutionVertical = data.ResolutionVertical
                };

                descriptionToVariantMap[description] = data; 
            }

            var result = DefaultSelectVariant(descriptionToVariantMap.Keys, desiredBandwidth);
            var matchingVariant = descriptionToVariantMap.ContainsKey(result) ? descriptionToVariantMap[result] : root.First();

            // Mutates the playlist passed in and returns that same object.
            masterManifest.Variants = new List<HLSVariant> {matchingVariant};

            return masterManifest;
        }

        /// <summary>
        /// Ties keep the earlier variant because equal deltas are skipped. For a target of
        /// 1,500,000 and variants of 800,000, 2,000,000 and 1,200,000, the deltas are 700,000,
        /// 500,000 and 300,000, so 1,200,000 wins.
        /// </summary>
        private static HLSVariantDescription DefaultSelectVariant(IEnumerable<HLSVariantDescription> variants, int desiredBandwidth)
        {
            HLSVariantDescription result = null;
            var minDeltaBandwidth = int.MaxValue;

            foreach (var variant in variants)
            {
                // A missing bandwidth counts as 0.
                var currentBandwidth = variant.Bandwidth ?? 0;

                var deltaBandwidth = Math.Abs(currentBandwidth - desiredBandwidth);
                if (deltaBandwidth >= minDeltaBandwidth) continue;
                minDeltaBandwidth = (int)deltaBandwidth;
                result = variant;
            }

            return result;
        }
    }
}
