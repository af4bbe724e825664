/*
 * Shows an SKColor as a filled swatch whose opacity comes from a 0–100 transparency percentage,
 * with a cross line drawn when the color is exactly SKColors.Transparent. The constructor, the
 * Loaded event and any change to Color or Transparency all call UpdateVisuals, which rebuilds the
 * background brush from both properties.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using SkiaSharp;
using Pelberia.Themes.Avalonia; // For ToAvaloniaColor extension

namespace Pelberia.Editor.View.Controls
{
    public partial class ColorSwatchIcon : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
        /// <summary>
        /// Both named parts are looked up again on every access rather than cached, and the !
        /// assumes the loaded XAML defines them.
        /// </summary>
        private Border SwatchBorder => this.FindControl<Border>("SwatchBorder")!;
        private global::Avalonia.Controls.Shapes.Line CrossLine => this.FindControl<global::Avalonia.Controls.Shapes.Line>("CrossLine")!;

        public static readonly StyledProperty<SKColor> ColorProperty = AvaloniaProperty.Register<ColorSwatchIcon, SKColor>(nameof(Color), SKColors.Transparent);
        public static readonly StyledProperty<double> TransparencyProperty = AvaloniaProperty.Register<ColorSwatchIcon, double>(nameof(Transparency), 0);

        public SKColor Color
        {
            get => GetValue<SKColor>(ColorProperty!);
            set => SetValue(ColorProperty!, value);
        }

        public double Transparency
        {
            get => GetValue<double>(TransparencyProperty!);
            set => SetValue(TransparencyProperty!, value);
        }

        public ColorSwatchIcon()
        {
            InitializeComponent();
            // UpdateVisuals must run after InitializeComponent, because the named parts exist only
            // once the XAML is loaded.
            UpdateVisuals();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == ColorProperty || change.Property == TransparencyProperty)
            {
                UpdateVisuals();
            }
        }

        protected override void OnLoaded(global::Avalonia.Interactivity.RoutedEventArgs e)
        {
            base.OnLoaded(e);
            UpdateVisuals();
        }

        private void UpdateVisuals()
        {
            // Values are clamped, so a transparency of 25 gives opacity (100 - 25) / 100 = 0.75,
            // and 150 is clamped to 100 and gives opacity 0.
            double transparencyPercent = Math.Clamp(Transparency, 0, 100);
            double opacity = (100.0 - transparencyPercent) / 100.0;

            SwatchBorder.Background = new SolidColorBrush(Color.ToAvaloniaColor(), opacity);
            // SKColors.Transparent is also the Color default, so a new swatch shows the cross
            // until a color is set.
            CrossLine.IsVisible = Color == SKColors.Transparent;
        }
    }
}
