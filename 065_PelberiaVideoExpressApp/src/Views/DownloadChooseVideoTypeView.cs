/*
 * Avalonia reactive user control whose layout comes from its XAML markup, typed to
 * DownloadChooseVideoTypeViewModel.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class DownloadChooseVideoTypeView : ReactiveUserControl<DownloadChooseVideoTypeViewModel>
    {
        public DownloadChooseVideoTypeView()
        {
            // Builds the controls from the paired XAML when the view is constructed.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
