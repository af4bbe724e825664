namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// A port a host check opens, over a web socket or else plain TCP.
    /// </summary>
    public class WssOrTcpEndpointCheckItem
    {
        public string WssUrl;
        public string TcpUrl;
        public int TcpPort;
    }
}
