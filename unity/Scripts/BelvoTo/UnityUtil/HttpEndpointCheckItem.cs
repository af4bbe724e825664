namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// An HTTP GET a host check makes.
    /// </summary>
    public class HttpEndpointCheckItem
    {
        public string Url;
        /// <summary>
        /// The status code that counts as reached.
        /// </summary>
        public int ResponseCode;
    }
}
