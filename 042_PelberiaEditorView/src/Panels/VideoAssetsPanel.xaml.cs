/*
 * Builds, in code, the control shown for a live-capture asset item: a two-row grid whose rows take
 * turns on screen according to the bound `IsUploading` flag. While capturing, the top row shows a
 * spinner, the item name, a stop button and, if supported, a pause/resume pair. While uploading,
 * the bottom row shows a progress bar, the name and a cancel button. Every binding is a string
 * path resolved against whatever data context the returned root receives.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media.Immutable;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels;

public partial class VideoAssetsPanel : PanelBase<VideoAssetsPanelViewModel, AssetViewModel>
{
    /// <summary>
    /// Returns a fresh control tree on each call; nothing is cached.
    /// </summary>
    private Control BuildLiveCaptureItem()
    {
        // The capture row is never given a row index, so it sits in row 0 by default.
        var root = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto")
        };

        // Live capture row
        var captureRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
            Height = 30
        };
        // The `!` negates the bound value, so this row and the upload row are complementary:
        // exactly one is visible for any value of `IsUploading`.
        captureRow.Bind(Visual.IsVisibleProperty, new Binding("!IsUploading"));
        root.Children.Add(captureRow);

        var spinner = new SpinningControl
        {
            Width = 12,
            Height = 12
        };
        Grid.SetColumn(spinner, 0);
        captureRow.Children.Add(spinner);

        // A new name text is created for each row because a control can have only one parent.
        captureRow.Children.Add(CreateNameText());

        var stopButton = new ImageButton();
        stopButton.Classes.Add("StopLiveCapture");
        Grid.SetColumn(stopButton, 2);
        stopButton.Bind(Button.CommandProperty, new Binding("StopCommand"));
        // `FindResource` searches upward from this panel, so these resource keys must be reachable
        // from it.
        stopButton.SetValue(ImageButton.DataProperty, this.FindResource("StopLiveCapture"));
        stopButton.SetValue(ImageButton.OverlayDataProperty, this.FindResource("StopLiveCaptureCenter"));
        stopButton.OverlayHeight = 18;
        stopButton.OverlayWidth = 18;
        ToolTip.SetTip(stopButton, "Stop");
        captureRow.Children.Add(stopButton);

        var pauseResumePanel = new Panel();
        Grid.SetColumn(pauseResumePanel, 3);
        // When `IsPauseSupported` is false, the whole column is hidden, whatever the paused state.
        pauseResumePanel.Bind(Visual.IsVisibleProperty, new Binding("IsPauseSupported"));
        captureRow.Children.Add(pauseResumePanel);

        // Resume and pause share the same base image and differ only in overlay shape and overlay
        // colour.
        var resumeButton = new ImageButton();
        resumeButton.Classes.Add("PaneHeaderImageButtonStyle");
        resumeButton.Bind(Button.CommandProperty, new Binding("ResumeCaptureCommand"));
        resumeButton.SetValue(ImageButton.DataProperty, this.FindResource("PauseLiveCapture"));
        resumeButton.Bind(Visual.IsVisibleProperty, new Binding("IsCapturePaused"));
        resumeButton.SetValue(ImageButton.OverlayDataProperty, this.FindResource("ResumeLiveCaptureCenter"));
        resumeButton.OverlayForeground = new ImmutableSolidColorBrush(0xFF02A625);
        resumeButton.OverlayHeight = 18;
        resumeButton.OverlayWidth = 18;
        ToolTip.SetTip(resumeButton, "Resume Capture");
        pauseResumePanel.Children.Add(resumeButton);

        var pauseButton = new ImageButton();
        pauseButton.Classes.Add("PaneHeaderImageButtonStyle");
        pauseButton.Bind(Button.CommandProperty, new Binding("PauseCaptureCommand"));
        pauseButton.SetValue(ImageButton.DataProperty, this.FindResource("PauseLiveCapture"));
        // Bound to the negation of the resume button's flag, so exactly one of the pair shows in
        // column 3 at a time.
        pauseButton.Bind(Visual.IsVisibleProperty, new Binding("!IsCapturePaused"));
        pauseButton.SetValue(ImageButton.OverlayDataProperty, this.FindResource("PauseLiveCaptureCenter"));
        pauseButton.OverlayForeground = new ImmutableSolidColorBrush(0xFFF5F507);
        pauseButton.OverlayHeight = 18;
        pauseButton.OverlayWidth = 18;
        ToolTip.SetTip(pauseButton, "Pause Capture");
        pauseResumePanel.Children.Add(pauseButton);

        // Upload row
        var uploadRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Height = 30
        };
        // Row index 1 places the upload row under the capture row.
        Grid.SetRow(uploadRow, 1);
        uploadRow.Bind(Visual.IsVisibleProperty, new Binding("IsUploading"));
        root.Children.Add(uploadRow);

        var progressBar = new ProgressBar
        {
            Width = 25,
            MinWidth = 32,
            BorderThickness = new Thickness(1),
            Maximum = 100,
            Minimum = 0,
            ShowProgressText = true
        };
        Grid.SetColumn(progressBar, 0);
        // `Progress` is read on the 0 to 100 range set above, so a value of 40 fills 40 percent of
        // the bar.
        progressBar.Bind(ProgressBar.ValueProperty, new Binding("Progress"));
        uploadRow.Children.Add(progressBar);

        uploadRow.Children.Add(CreateNameText());

        var cancelButton = new ImageButton();
        cancelButton.Classes.Add("StopLiveCapture");
        Grid.SetColumn(cancelButton, 2);
        // Cancel goes through the same `StopCommand` as the capture row's stop button.
        cancelButton.Bind(Button.CommandProperty, new Binding("StopCommand"));
        cancelButton.SetValue(ImageButton.DataProperty, this.FindResource("CancelSmall"));
        cancelButton.ImageHeight = 16;
        cancelButton.ImageWidth = 16;
        ToolTip.SetTip(cancelButton, "Stop");
        uploadRow.Children.Add(cancelButton);

        return root;
    }

    /// <summary>
    /// Column 1 is the star column in both row grids, so the name takes the width left over after
    /// the fixed controls, with fade-out trimming when it overflows.
    /// </summary>
    private static TextBlock CreateNameText()
    {
        var text = new TextBlock
        {
            Padding = new Thickness(2, 0, 2, 0)
        };
        Grid.SetColumn(text, 1);
        TextBlockFadeOutTrimmingBehavior.SetIsFadeOutTrimming(text, true);
        text.Bind(TextBlock.TextProperty, new Binding("Name"));
        return text;
    }
}
