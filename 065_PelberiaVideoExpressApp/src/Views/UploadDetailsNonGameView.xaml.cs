/*
 * Avalonia view for UploadDetailsNonGameViewModel whose layout lives in XAML markup that it loads
 * when constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;
using System.Reactive.Disposables;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadDetailsNonGameView : ReactiveUserControl<UploadDetailsNonGameViewModel>
    {
        public UploadDetailsNonGameView()
        {
            // Child controls declared in the XAML don't exist until this runs.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
