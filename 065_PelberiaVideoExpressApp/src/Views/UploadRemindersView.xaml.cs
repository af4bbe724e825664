/*
 * Code-behind for a reactive user control bound to UploadRemindersViewModel; its constructor loads
 * the matching XAML markup through AvaloniaXamlLoader.
 */
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;

using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    /// <summary>
    /// Interaction logic for UploadRemindersView.xaml
    /// </summary>
    public class UploadRemindersView
        : ReactiveUserControl<UploadRemindersViewModel>
    {
        public UploadRemindersView()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
