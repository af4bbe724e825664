/*
 * Image content configuration: the constructor fixes ContentType to Image, and the attribute
 * supplies its editor title.
 */
using Pelberia.Common.JsonEditor;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Image", "ImageContent")]
    public class ImageContentConfiguration : ContentConfiguration
    {
        public ImageContentConfiguration()
        {
            ContentType = ContentType.Image;
        }
    }
}
