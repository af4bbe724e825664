/*
 * Loads its XAML layout on construction, and when a nested control initializes, puts the
 * CustomOptions control inside it.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Pelberia.Client.Reporting.Avalonia.Views;

public partial class ReportPreview : UserControl
{
    public UserControl CustomOptions { get; set; }

    public ReportPreview()
    {
        InitializeComponent();
    }

    private void CustomOptionsUC_OnInitialized(object? sender, EventArgs e)
    {
        UserControl uc = (UserControl)sender!;
        // CustomOptions is read only here, so a value set after initialization is not shown.
        uc.Content = CustomOptions;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
