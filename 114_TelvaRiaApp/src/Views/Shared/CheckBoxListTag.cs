/*
 * A user control loaded from its paired XAML, extended with a single styled string property,
 * Label, that bindings or the markup can set.
 */
#pragma warning disable CS1591, CS0169, CS0414, CS0649
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;


namespace TelvaRia.App.Views.Shared
{
    public class CheckBoxListTag : UserControl
    {
        /// <summary>
        /// Registered as a styled property rather than a plain field, so XAML, styles and bindings
        /// can all set it; with nothing set, Label returns null.
        /// </summary>
        public static readonly StyledProperty<string> LabelProperty = 
            AvaloniaProperty.Register<CheckBoxListTag, string>(nameof(Label));
        public CheckBoxListTag()
        {
            this.InitializeComponent();
        }
        public string Label
        {
            // Goes through GetValue, so a bound value wins over an unset default.
            get => GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
