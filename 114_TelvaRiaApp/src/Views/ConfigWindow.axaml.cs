/*
 * Code-behind for the configuration window. On first load it sizes the window to its minimums,
 * sets the watermark image and the view model, hides the help and validation text, and shows the
 * app version. It also realigns the mode editor's scroll on double-click, opens the interactive
 * keys window, and fills rich text boxes from mode or close view models.
 */
namespace TelvaRia.App.Views;

using global::Avalonia;
using global::Avalonia.Input;
using global::Avalonia.Interactivity;
using global::Avalonia.LogicalTree;
using global::Avalonia.VisualTree;
using TelvaRia.App;
using TelvaRia.App.ViewModels;
using System;
using global::Avalonia.Controls;

public partial class ConfigWindow : BasketballWindow
{
    public ConfigWindow()
    {
        InitializeComponent();
        AddHandler(LoadedEvent, OnWindowLoaded);
        ModeEditor.PointerPressed += Editor_PointerPressed;
        Closing += ConfigWindow_Closing;
    }

    /// <summary>
    /// Sizing runs on every Loaded event while the handler is attached. The rest runs once, after
    /// which the handler is removed.
    /// </summary>
    private void OnWindowLoaded(object sender, RoutedEventArgs args)
    {
        Compact();
       
        Width = MinWidth;
        Height = MinHeight;

        // With a DataContext already set, none of the setup below runs and the handler stays attached.
        if (DataContext != null)
            return;

        // The image is set before DataContext, using the path text already in the window.
        Image.Source = Application.WatermarkHelper.GetWatermark(containerWindowPath.Text);
        DataContext = Application.GetViewModel<ConfigurationViewModel>();
        this.MakePopupModal();
        PersonalizedHelp.DataContext = DataContext;
        PersonalizedHelp.IsVisible = false;
        TxtModeValidation.IsVisible = false;
        TxtCloseFormatValidation.IsVisible = false;
        // Falls back to the version constants when the entry assembly or its version is
        // unavailable.
        ApplicationVersion.Text = $"v{System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? $"{Constants.APP_VERSION_MAJOR}.{Constants.APP_VERSION_MINOR}.{Constants.APP_VERSION_MICRO}.{Constants.APP_VERSION_BUILD}"}";
        this.SetZOrder(1000);
        this.RemoveHandler(LoadedEvent, OnWindowLoaded);
    }

    private void ConfigWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs args)
    {
        _watermarkHelper?.Dispose();
        _watermarkHelper = null;
    }

    private void Editor_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.ClickCount == 2)
        {
            e.Handled = true;

            var richtextbox = myUserControl.Control.Children[0] as RichTextBox;

            if (richtextbox is not null)
            {
                // Aligns the editor with the inner text box. For example, a ScrollPosition.Y of
                // 120 and a VerticalOffset of 40 give an offset of 80 and a new position of (0,
                // -80).
                var offset = ScrollPosition.Y - richtextbox.VerticalOffset;
                ModeEditor.SetCurrentValue(Editor.ScrollPositionProperty, new Point(0d, 0d - offset));
            }
        }
    }

    private void OpenKeys(object sender, RoutedEventArgs args)
    {
        var win = new InteractiveWindow()
        {
            DataContext = Application.GetViewModel<InteractiveViewModel>()
        };
        // Uses Show rather than a modal dialog, so this window stays usable.
        win.Show();
    }

    private void OperatorKey(object? sender, RoutedEventArgs e)
    {
        PersonalizedHelp.IsVisible = true;
        this.SetZOrder(1000);
    }

    private void OnRichTextInit(RichTextBox richTextBox)
    {
        // Does nothing unless the DataContext is a ModeViewModel.
        if (DataContext is ModeViewModel viewModel)
        {
            richTextBox.TextDocument = viewModel.Mode.ModeDocument;
            var webLink = new HoverHyperLinkControl() { LinkType = LinkType.WebLink };

            var toolBarTray = new ToolbarTray
            {
                Orientation = global::Avalonia.Layout.Orientation.Horizontal,
            };

            toolBarTray.ToolBars.Add(webLink);
            richTextBox.ToolBarTray = toolBarTray;
        }
    }

    private void OnCloseTextInit(RichTextBox richTextBox)
    {
        if (DataContext is CloseViewModel viewModel)
        {
            richTextBox.TextDocument = viewModel.Close.CloseDocument;
        }
    }
}
