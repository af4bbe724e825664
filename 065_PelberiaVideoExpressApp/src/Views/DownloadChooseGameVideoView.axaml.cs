/*
 * Avalonia view for DownloadChooseGameVideoViewModel, typed through ReactiveUserControl so
 * ReactiveUI can bind the two together.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.VideoExpress.Core.ViewModels;
using Avalonia.ReactiveUI;

namespace Pelberia.VideoExpress.App.Views
{
    public class DownloadChooseGameVideoView : ReactiveUserControl<DownloadChooseGameVideoViewModel>
    {
        public DownloadChooseGameVideoView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds this control's content at runtime from its paired XAML markup.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
