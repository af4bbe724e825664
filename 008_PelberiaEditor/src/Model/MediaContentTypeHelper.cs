/*
 * Sorts media content types into groups. Video covers FullStream, StreamClip, Video and
 * SegmentMedia. Stream media covers the same types without plain Video. Slides are the image and
 * text slides. A null type is in no group.
 */
namespace Pelberia.Editor.Model
{
	public static class MediaContentTypeHelper
	{
        public static bool IsVideo(this MediaContentType? content)
        {
            if (content == null) return false;
            // Hands off to the overload that takes a non-null type.
            return content.Value.IsVideo();
        }

        public static bool IsVideo(this MediaContentType content)
		{
			return
				content == MediaContentType.FullStream ||
				content == MediaContentType.StreamClip ||
				content == MediaContentType.Video ||
				content == MediaContentType.SegmentMedia;
		}

		public static bool IsStreamMedia(this MediaContentType? content)
		{
			if (content == null) return false;

			return content == MediaContentType.FullStream ||
					content == MediaContentType.StreamClip ||
					content == MediaContentType.SegmentMedia;
		}

		public static bool IsSlide(this MediaContentType? content)
        {
            if (content == null)
                return false;
            return content == MediaContentType.ImageSlide || content == MediaContentType.TextSlide;
        }
    }
}
