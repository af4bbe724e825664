/*
 * Pairs an asset id with the location of its encoded output.
 */
namespace LanvaLix.Operations
{
    public class EncodeLocationData
    {
        public string AssetId { get; set; }
        public string OutputLocation { get; set; }
    }
}
