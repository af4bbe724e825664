namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// An HTTP GET a host check makes.
    /// </summary>
    public class HttpEndpointCheckItem
    {
        public string Url;
        /// <summary>
        /// The status code that counts as reached; without one, any 2xx status does.
        /// </summary>
        public int? ResponseCode;
    }
}
