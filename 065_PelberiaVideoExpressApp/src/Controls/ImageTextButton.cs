/*
 * Button subclass that adds a description string and a bitmap as styled properties, which styles
 * or templates can bind to; it adds no behaviour of its own.
 */
namespace Pelberia.VideoExpress.App.Controls
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Media.Imaging;

    public class ImageTextButton : Button
    {
        /// <summary>
        /// Both are styled properties, so styles can set them as well as code, and both default to
        /// null.
        /// </summary>
        public static readonly StyledProperty<string> DescriptionProperty =
            AvaloniaProperty.Register<ImageTextButton, string>(nameof(Description));

        public static readonly StyledProperty<Bitmap> ImageSourceProperty =
            AvaloniaProperty.Register<ImageTextButton, Bitmap>(nameof(ImageSource));

        public string Description
        {
            get { return this.GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public Bitmap ImageSource
        {
            get { return this.GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public ImageTextButton()
        {
        }
    }
}
