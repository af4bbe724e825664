/*
 * Grid that loads its layout from XAML and exposes Label, Text and ShowText as direct properties
 * for binding. Each setter stores the value in its backing field and raises a change notification
 * through SetAndRaise, so bound elements in the XAML update.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views.Printing.Multigame
{
    public class LabeledText : Grid
    {
        private string _label;

        private string _text;

        private bool _showText;

        /// <summary>
        /// No binding mode is given for these properties, so they use Avalonia's one-way default.
        /// </summary>
        public static readonly DirectProperty<LabeledText, string> LabelProperty = AvaloniaProperty.RegisterDirect<LabeledText, string>(nameof(Label),
                                                                                                            c => c.Label, (c, v) => c.Label = v);

        public static readonly DirectProperty<LabeledText, string> TextProperty = AvaloniaProperty.RegisterDirect<LabeledText, string>(nameof(Text),
                                                                                                           c => c.Text, (c, v) => c.Text = v);
        /// <summary>
        /// The last argument, true, is the value the property reports while unset; the backing
        /// field itself still starts as false.
        /// </summary>
        public static readonly DirectProperty<LabeledText,bool> ShowTextProperty = AvaloniaProperty.RegisterDirect<LabeledText, bool>(nameof(ShowText),
                                                                                                                            c => c.ShowText, (c, v) => c.ShowText = v, true);
        public LabeledText()
        {
            this.InitializeComponent();
            // Because the field starts as false, this assignment makes the getter agree with the
            // registered default of true.
            ShowText = true;
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public string Label
        {
            get { return _label; }
            set { SetAndRaise(LabelProperty, ref _label, value); }
        }
        public string Text
        {
            get { return _text; }
            set { SetAndRaise(TextProperty, ref _text, value); }
        }
        public bool ShowText
        {
            get { return _showText; }
            set { SetAndRaise(ShowTextProperty, ref _showText, value); }
        }
    }
}
