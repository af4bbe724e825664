/*
 * Avalonia reactive user control typed to UploadChooseTypeViewModel, with its visuals loaded from
 * XAML.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadChooseTypeView : ReactiveUserControl<UploadChooseTypeViewModel>
    {
        public UploadChooseTypeView()
        {
            // Builds the content from XAML; without this call the control stays empty.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
