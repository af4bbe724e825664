/*
 * Avalonia user control typed to DownloadChooseTypeViewModel through ReactiveUI, whose constructor
 * builds its content from the matching XAML.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class DownloadChooseTypeView : ReactiveUserControl<DownloadChooseTypeViewModel>
    {
        public DownloadChooseTypeView()
        {
            // The control has no visual content until this XAML load runs.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
