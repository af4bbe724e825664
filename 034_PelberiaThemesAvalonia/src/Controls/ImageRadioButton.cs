/*
 * Extends a radio button with one styled Geometry property, Data, for styles and templates to set
 * or bind to.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Themes.Avalonia.Controls
{
    public class ImageRadioButton : RadioButton
    {
        public static readonly StyledProperty<Geometry> DataProperty =
            AvaloniaProperty.Register<ImageRadioButton, Geometry>(nameof(Data));

        public Geometry Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Styles and themes are keyed on ImageRadioButton, not RadioButton.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(ImageRadioButton);
    }
}
