/*
 * Dialog view code-behind that loads its XAML markup when constructed, optionally handing a
 * GameSelectionViewModel to the DialogBase constructor first.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class GameSelection : DialogBase
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public GameSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base constructor receives the view model before the markup is loaded.
        /// </summary>
        public GameSelection(GameSelectionViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
