namespace LanvaLix.Assets
{
    /// <summary>
    /// Links an asset to a game id in an external app.
    /// </summary>
    public class LinkedGameAsset
    {
        /// <summary>
        /// This is the onapp Game Iid associated with the Asset
        /// </summary>
        public uint LinkedGameIid { get; set; }
        public Asset Asset { get; set; }
    }
}
