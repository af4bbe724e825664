/*
 * Asks for enhanced clip data for a batch of numeric clip Iids.
 */
namespace LanvaLix.Editor
{
    public sealed class ClipEnhancedDataRequest
    {
        public uint[] Iids { get; set; }
    }

}
