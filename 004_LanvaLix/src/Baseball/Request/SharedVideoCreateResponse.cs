namespace LanvaLix.Baseball.Request
{
    /// <summary>
    /// The service's answer to a request for a shared video link.
    /// </summary>
    public class SharedVideoCreateResponse
    {
    }
}
