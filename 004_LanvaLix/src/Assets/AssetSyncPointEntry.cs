/*
 * Pairs a reference asset time entry with the entry synchronized to it.
 */
namespace LanvaLix.Assets
{
    public class AssetSyncPointEntry
    {
        public AssetTimeEntry ReferenceEntry { get; set; }
        public AssetTimeEntry SynchronizedEntry { get; set; }
    }
}
