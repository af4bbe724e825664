/*
 * Turns an arbitrary stream into an image wrapper. The stream is copied fully into memory, and its
 * bytes go to UprightBitmapFactory.Create. The resulting Avalonia bitmap is exposed through Image
 * as pixel height and width and as a raw Source object.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.View.Services
{
    public class ImageFactory : IImageFactory
    {
        public IImage CreateFromStream(Stream source)
        {
            using var ms = new MemoryStream();
            source.CopyTo(ms);
            return new Image(UprightBitmapFactory.Create(ms.ToArray()));
        }
    }

    public class Image : IImage
    {
        private readonly global::Avalonia.Media.Imaging.Bitmap _image;

        public int Height => _image.PixelSize.Height;
        public int Width => _image.PixelSize.Width;
        
        public object Source => _image;
        
        internal Image(global::Avalonia.Media.Imaging.Bitmap image)
        {
            _image = image;
        }
    }
}
