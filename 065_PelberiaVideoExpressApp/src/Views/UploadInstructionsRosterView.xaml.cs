/*
 * Avalonia code-behind for a reactive user control typed to UploadInstructionsRosterViewModel;
 * constructing it loads its XAML.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public partial class UploadInstructionsRosterView : ReactiveUserControl<UploadInstructionsRosterViewModel>
    {
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        public UploadInstructionsRosterView()
        {
            // The control's visual tree exists only after this load, so later constructor code
            // must follow it.
            InitializeComponent();
        }
    }
}
