using System;
using System.Collections.Generic;

namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// One host the version response asks the app to check before sign-in: its WSS-or-TCP endpoints and its HTTP
    /// GET endpoints. A failing host with BlockAppStart stops the app from going on.
    /// </summary>
    [Serializable]
    public class HostCheckItem
    {
        public string DisplayHost;
        public bool BlockAppStart;
        public List<WssOrTcpEndpointCheckItem> WssOrTcpEndpointChecks = new List<WssOrTcpEndpointCheckItem>();
        public List<HttpEndpointCheckItem> HttpGetEndpointChecks = new List<HttpEndpointCheckItem>();
    }

    /// <summary>An endpoint reachable either as a web socket (WssUrl) or as a raw TCP port (TcpUrl, TcpPort).</summary>
    [Serializable]
    public class WssOrTcpEndpointCheckItem
    {
        public string WssUrl;
        public string TcpUrl;
        public int TcpPort;
    }

    /// <summary>An HTTP GET endpoint; it passes with ResponseCode when set, else with any 2xx status.</summary>
    [Serializable]
    public class HttpEndpointCheckItem
    {
        public string Url;
        public int? ResponseCode;
    }
}
