/*
 * Avalonia view for DownloadChooseVideoQualityViewModel, with its layout loaded from XAML.
 */
namespace Pelberia.VideoExpress.App.Views
{
    using Avalonia.Markup.Xaml;
    using Avalonia.ReactiveUI;
    using Pelberia.VideoExpress.Core.ViewModels;

    public class DownloadChooseVideoQualityView : ReactiveUserControl<DownloadChooseVideoQualityViewModel>
    {
        public DownloadChooseVideoQualityView()
        {
            // Without this load, the control shows none of its XAML-defined content.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
