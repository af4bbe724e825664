/*
 * Result of clip generation: an error text and a list of clips that starts empty.
 */
using System.Collections.Generic;
namespace LanvaLix.Encode
{
    public class GenerateClipResult
    {
        public string Error { get; set; }

        public List<ClipInfo> ClipInfos { get; set; } = new List<ClipInfo>();
    }
}
