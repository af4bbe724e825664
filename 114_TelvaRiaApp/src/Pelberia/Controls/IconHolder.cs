using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;

namespace Pelberia.Controls
{
    /// <summary>
    /// Shows the icon named by IconType: the XAML resource at DefaultIconUriFmt with the name put
    /// in place of {0}. An unknown name, or no format set, shows nothing.
    /// </summary>
    public class IconHolder : ContentControl
    {
        public static readonly StyledProperty<string?> IconTypeProperty =
            AvaloniaProperty.Register<IconHolder, string?>(nameof(IconType));

        /// <summary>
        /// Set once by the program at start, e.g. "avares://Pelberia/114_TelvaRiaApp/src/Styles/Icons/{0}.xaml".
        /// </summary>
        public static string? DefaultIconUriFmt { get; set; }

        public string? IconType
        {
            get => GetValue(IconTypeProperty);
            set => SetValue(IconTypeProperty, value);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == IconTypeProperty)
            {
                Content = LoadIcon(IconType);
            }
        }

        private static object? LoadIcon(string? iconType)
        {
            if (string.IsNullOrEmpty(iconType) || string.IsNullOrEmpty(DefaultIconUriFmt))
            {
                return null;
            }

            // The icons are compiled XAML, which leaves no asset behind to look for: an unknown
            // name is known by the loader finding none.
            try
            {
                return AvaloniaXamlLoader.Load(new Uri(string.Format(DefaultIconUriFmt, iconType)));
            }
            catch (XamlLoadException)
            {
                return null;
            }
        }
    }
}
