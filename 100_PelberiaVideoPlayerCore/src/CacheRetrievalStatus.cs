/*
 * A value-type result that pairs a file path with a streamed flag.
 */
namespace Pelberia.VideoPlayer.Core
{
    public struct CacheRetrievalStatus
    {
        public string FilePath { get; set; }

        public bool WasStreamed { get; set; }
    }
}
