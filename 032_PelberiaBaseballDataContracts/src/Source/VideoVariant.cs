/*
 * One stored form of a video: a relative endpoint path and its quality.
 */
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class VideoVariant
    {
        public string EndpointRelativePath {
            get;
            set;
        }
        public VideoQuality VideoQuality {
            get;
            set;
        }
    }
}
