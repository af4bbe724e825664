/*
 * Non-generic column whose filter view model type is SimplePropertyFilterViewModel.
 */
using Serilog;
using Pelberia.Controls.ViewModels;


namespace Pelberia.Themes.Avalonia.Controls;

public class GridViewDataColumn : GridViewDataColumn<SimplePropertyFilterViewModel>
{
}
