/*
 * Lets the data context open the edit flyout from code as well as by click: each data context
 * change drops the handler from the old requestor before attaching it to the new one, so at most
 * one context can open the flyout at a time.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.ViewModels;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

public partial class TextOverlayBar : UserControl
{
    /// <summary>
    /// The data context that the handler is attached to now, kept so the handler can be taken off
    /// it later; null when none is.
    /// </summary>
    private IOpenEditTextOverlayFlyoutRequestor? _openEditTextOverlayFlyoutRequestor;

    public TextOverlayBar()
    {
        InitializeComponent();
    }

    private void OnOpenEditTextOverlayFlyoutRequested()
    {
        // Requests are ignored while the edit button is disabled.
        if (EditTextOverlayButton.IsEnabled)
        {
            EditTextOverlayButton.Flyout?.ShowAt(EditTextOverlayButton);
        }
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (_openEditTextOverlayFlyoutRequestor != null)
        {
            // Without this, a replaced data context would still open this bar's flyout.
            _openEditTextOverlayFlyoutRequestor.OpenEditTextOverlayFlyoutRequested -= OnOpenEditTextOverlayFlyoutRequested;
            _openEditTextOverlayFlyoutRequestor = null;
        }

        // Only a requestor data context can open the edit flyout from code; any other leaves it to
        // button clicks.
        if (DataContext is IOpenEditTextOverlayFlyoutRequestor openEditTextOverlayFlyoutRequestor)
        {
            openEditTextOverlayFlyoutRequestor.OpenEditTextOverlayFlyoutRequested += OnOpenEditTextOverlayFlyoutRequested;
            _openEditTextOverlayFlyoutRequestor = openEditTextOverlayFlyoutRequestor;
        }
    }
}
