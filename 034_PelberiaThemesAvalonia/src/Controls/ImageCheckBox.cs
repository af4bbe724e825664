/*
 * Extends a check box with four styled properties, a Geometry in Data plus width, height and
 * stretch settings, which styles and templates can set or bind to. Every property goes through
 * Avalonia's styled property store, so bindings, styles and change notification all work on them.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.Controls
{
    public class ImageCheckBox : CheckBox
    {
        public static readonly StyledProperty<Geometry> DataProperty =
            AvaloniaProperty.Register<ImageCheckBox, Geometry>(nameof(Data));

        public Geometry Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Defaults to double.NaN, Avalonia's value for an unset width, so a template binding this
        /// to Width leaves sizing to layout.
        /// </summary>
        public static readonly StyledProperty<double> ImageWidthProperty =
            AvaloniaProperty.Register<ImageCheckBox, double>(nameof(ImageWidth), double.NaN);

        public double ImageWidth
        {
            get { return GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        /// <summary>
        /// Same NaN default as ImageWidth, for the height.
        /// </summary>
        public static readonly StyledProperty<double> ImageHeightProperty =
            AvaloniaProperty.Register<ImageCheckBox, double>(nameof(ImageHeight), double.NaN);

        public double ImageHeight
        {
            get { return GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// Defaults to Stretch.None, so a bound geometry keeps its own size rather than scaling.
        /// </summary>
        public static readonly StyledProperty<Stretch> ImageStretchProperty =
            AvaloniaProperty.Register<ImageCheckBox, Stretch>(nameof(ImageStretch), Stretch.None);

        public Stretch ImageStretch
        {
            get { return GetValue(ImageStretchProperty); }
            set { SetValue(ImageStretchProperty, value); }
        }

        /// <summary>
        /// Styles and themes are looked up under ImageCheckBox, not CheckBox, so this control needs
        /// a theme of its own.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(ImageCheckBox);
    }
}
