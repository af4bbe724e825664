using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.ViewModel.Dialogs;
using System.Linq;

namespace Pelberia.Editor.View.Dialogs
{
    /// <summary>
    /// Dialog for selecting from the available items.
    /// </summary>
    public partial class SelectionDialog : DialogBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionDialog"/> class.
        /// </summary>
        public SelectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionDialog"/> class.
        /// </summary>
        /// <param name="viewModel">The view model for the dialog.</param>
        public SelectionDialog(SelectionDialogViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
            // The view model is initialized only after the view is built, so its state is ready
            // before OnInitialized reads RightPanelWidthType.
            viewModel.Initialize();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Assumes the dialog's root content is a Grid; any other root makes this cast throw.
            var grid = (Grid)Content;
            switch (((SelectionDialogViewModel)ViewModel).RightPanelWidthType)
            {
                case SelectionRightPanelWidthType.PercentageOfTheDialog:
                    //Hacking necessary to get correct percentages 
                    grid.ColumnDefinitions.Remove(grid.ColumnDefinitions.Last());
                    // The last column is swapped for a 100* star column so it shares the leftover
                    // width in proportion with the other star columns, letting the right panel
                    // take a share of the dialog.
                    grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(100, GridUnitType.Star)));

                    break;

                default:
                    break;
            }

        }
    }
}
