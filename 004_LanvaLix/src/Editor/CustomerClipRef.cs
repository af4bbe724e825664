using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    /// <summary>
    /// Points to a clip and its slide.
    /// </summary>
    public class CustomerClipRef
    {
        public string Id { get; set; }
        public string SlideId { get; set; }
    }
}
