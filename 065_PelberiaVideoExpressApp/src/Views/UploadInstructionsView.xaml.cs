/*
 * Avalonia user control, typed to UploadInstructionsViewModel, whose layout comes from its
 * matching XAML file.
 */
using Avalonia.ReactiveUI;
using Avalonia.Markup.Xaml;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadInstructionsView : ReactiveUserControl<UploadInstructionsViewModel>
    {
        public UploadInstructionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called from the constructor so the XAML content is built when the control is created.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
