/*
 * Shows a FilterControl in a light-dismiss popup below a host control. One popup is kept and
 * rebuilt only when the host changes; it is added to the nearest Panel ancestor. Its IsOpen is
 * bound two-way to the view model's IsOpen, so a dismissal writes false back.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.LogicalTree;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Services;

internal class FilterPopupService : IFilterPopupService
{
    private Popup? _filterPopup;
    private object? _hostVisual;

    public void Setup(PropertyFilterViewModel viewModel, object hostVisual)
    {
        var filterControl = new FilterControl
        {
            DataContext = viewModel
        };

        // hostVisual must be a Control; anything else makes this cast throw.
        var targetControl = (Control)hostVisual;
        // The first call, or a different host, builds a new popup. The same host reuses the popup
        // and only swaps the content and the view model.
        if (_filterPopup == null || _hostVisual != hostVisual)
        {
            Dispose();
            _hostVisual = hostVisual;
            _filterPopup = new Popup()
            {
                PlacementTarget = targetControl,
                PlacementAnchor = global::Avalonia.Controls.Primitives.PopupPositioning.PopupAnchor.Bottom,
                Child = filterControl,
                IsLightDismissEnabled = true,
                DataContext = viewModel,
                WindowManagerAddShadowHint = true,
            };

            _filterPopup.Bind(Popup.IsOpenProperty,
                new Binding(nameof(Popup.IsOpen), BindingMode.TwoWay));

            var mainControl = targetControl.FindLogicalAncestorOfType<Panel>();
            if (mainControl == null)
            {
                throw new System.Exception("FilterPopup must be hosted inside some panel.");
            }

            mainControl.Children.Add(_filterPopup);
        }
        else
        {
            _filterPopup.Child = filterControl;
            _filterPopup.DataContext = viewModel;
            _filterPopup.PlacementTarget = targetControl;
            
            // Clearing and then binding again ties IsOpen to the new view model set as DataContext
            // above.
            _filterPopup.ClearValue<bool>(Popup.IsOpenProperty);
            _filterPopup.Bind(Popup.IsOpenProperty,
                new Binding(nameof(Popup.IsOpen), BindingMode.TwoWay));
        }

        _filterPopup.Open();
        // Through the two-way binding, setting IsOpen here also pushes true into the view model.
        _filterPopup.IsOpen = true;
    }

    public void Dispose()
    {
        // Clearing the binding before removal detaches the popup's open state from the view model.
        _filterPopup?.ClearValue<bool>(Popup.IsOpenProperty);

        ((_filterPopup?.Parent as Panel)?.Children)?.Remove(_filterPopup);
        _filterPopup = null;
    }
}
