using System;
using System.Collections.Generic;

namespace BelvoTo.Synergy.Shared.TipsAndTricks
{
    /// <summary>A tip of the tips and tricks list, as the backend sends it.</summary>
    [Serializable]
    public class Tip
    {
        public string id;
        public string category;
        public string title;
        public string shortDescription;
        public string longDescription;
        public string image;
        /// <summary>The platforms the tip is for (PlatformState.Type names); none: all.</summary>
        public List<string> platforms;
    }
}
