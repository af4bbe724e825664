/*
 * Avalonia user control whose view model is typed as UploadDetailsGameViewModel, with its layout
 * loaded from XAML.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadDetailsGameView : ReactiveUserControl<UploadDetailsGameViewModel>
    {
        public UploadDetailsGameView()
        {
            // Builds the control's content from its paired XAML markup.
            AvaloniaXamlLoader.Load(this);
        }
    }
}
