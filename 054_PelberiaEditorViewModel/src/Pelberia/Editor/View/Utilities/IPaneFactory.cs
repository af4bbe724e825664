/*
 * Builds an Avalonia TabItem to host a given PanelBaseViewModel as a pane.
 */
using Avalonia.Controls;using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Utilities;

public interface IPaneFactory
{
	TabItem CreatePane(PanelBaseViewModel viewModel);
}
