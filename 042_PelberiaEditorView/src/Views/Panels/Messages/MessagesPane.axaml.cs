/*
 * Builds the messages dock pane from its XAML, marks its dock pane type, and outside the designer
 * binds it to its view model and registers it as an action target.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels.Messaging;

namespace Pelberia.Editor.View.Views.Panels.Messages
{
    using Avalonia;
    using global::Avalonia.Controls;
    using global::Avalonia.Interactivity;
    using global::Avalonia.Markup.Xaml;
    using Pelberia.Controls.Interfaces;
    using Pelberia.Editor.Model.Configuration;

    /// <summary>
    /// Interaction logic for MessagesPane.xaml
    /// </summary>
    public partial class MessagesPane : DockPane, IAppActionTarget, IDockPaneSupportsActivation
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public MessagesPaneViewModel ViewModel { get; }

        public MessagesPane()
        {
            this.InitializeComponent();
            this.DockPaneType = DockPaneType.MessagesPane;
        }

        public MessagesPane(MessagesPaneViewModel viewModel, IAppActionService appActionService) : this()
        {
            // In design mode the pane stays unbound and unregistered, so ViewModel is null there.
            if (global::Avalonia.Controls.Design.IsDesignMode)
            {
                return;
            }

            // DataContext and ViewModel hold the same instance, so XAML bindings and code see one
            // object.
            this.DataContext = this.ViewModel = viewModel;

            appActionService.Register(this);
        }
    }
}
