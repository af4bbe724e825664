/*
 * Content configuration for video; its constructor sets ContentType to Video, and DisplayTitle
 * supplies its editor names.
 */
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures {

    [Pelberia.Common.JsonEditor.DisplayTitle("Video", "VideoContent")]
    public class VideoContentConfiguration : ContentConfiguration {

        public VideoContentConfiguration() {
            ContentType = ContentType.Video;
        }

    }

}
