/*
 * Avalonia control typed to its view model through ReactiveUserControl, with its layout built from
 * the paired XAML markup when constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadDetailsGameHighSchoolView : ReactiveUserControl<UploadDetailsGameHighSchoolViewModel>
    {
        public UploadDetailsGameHighSchoolView()
        {
            // Must run before the control is shown, or it has no child controls.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
