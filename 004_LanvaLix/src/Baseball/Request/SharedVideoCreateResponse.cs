namespace LanvaLix.Baseball
{
    /// <summary>
    /// The service's answer to a request for a shared video link.
    /// </summary>
    public class SharedVideoCreateResponse
    {
        public string ShareId { get; set; }
        public string ShareUrl { get; set; }
        public System.DateTime ValidUntil { get; set; }
    }
}
