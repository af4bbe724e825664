using System.Collections.Generic;

namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// A host the app checks it can reach after the version check, with the endpoints to try.
    /// </summary>
    public class HostCheckItem
    {
        public string DisplayHost;
        /// <summary>
        /// An unreachable host of this kind keeps the user from signing in.
        /// </summary>
        public bool BlockAppStart;
        public List<HttpEndpointCheckItem> HttpGetEndpointChecks;
        public List<WssOrTcpEndpointCheckItem> WssOrTcpEndpointChecks;
    }
}
