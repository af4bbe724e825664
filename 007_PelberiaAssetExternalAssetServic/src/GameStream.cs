/*
 * One stream of a game, with a label, a live URL, a URL and an assembly status code.
 */
namespace Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1
{
    public class GameStream
    {
        public long StreamId { get; set; }

        public string Label { get; set; }

        public string LiveUrl { get; set; }

        public string Url { get; set; }

        public string AssemblyStatusCode { get; set; }
    }
}
