namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for a shared video link to the given assets, valid for the given hours when set.
    /// </summary>
    public class SharedVideoRequest
    {
        public string[] AssetIds { get; set; }
        public int? ExpirationHours { get; set; }
    }
}
