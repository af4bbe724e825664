/*
 * Code-behind for an Avalonia settings panel with a general tab and a video tab. It binds the
 * named controls from the XAML, relabels them from the Master resource strings whenever the
 * culture changes, and exposes two converters that format a folder size and color a size ratio.
 * When the data context becomes a SettingsViewModel, it handles the view model's video-cache
 * folder command with a folder dialog and a validity check. It also moves the tab control back to
 * the first tab whenever the view model reports it is closed. The view-model subscriptions are
 * kept in one CompositeDisposable, which is replaced on every data-context change.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.VisualTree;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using ReactiveUI;
using Pelberia.Controls;

namespace Pelberia.Baseball.App;

public sealed partial class SettingsControl : UserControl
{
    /// <summary>
    /// Filled by InitializeComponent from the control's name scope; a field stays null when no name
    /// scope is found.
    /// </summary>
    internal global::Avalonia.Controls.TabControl settingsTabControl;
    internal global::Avalonia.Controls.TabItem generalTabItem;
    internal global::Avalonia.Controls.TextBlock appDataDir;
    internal global::Avalonia.Controls.TextBlock videoCacheFolder;
    internal global::Avalonia.Controls.Button resetVideoCachePathButton;
    internal global::Avalonia.Controls.Button clearVideoCachePathButton;
    internal global::Avalonia.Controls.TextBlock diskUsageText;
    internal global::Avalonia.Controls.TextBlock folderLocationWarningTextBlock;
    internal global::Avalonia.Controls.TextBlock logFilesTextBlock;
    internal global::Avalonia.Controls.Button openFolderButton;
    internal global::Avalonia.Controls.Button deleteFilesButton;
    internal global::Avalonia.Controls.TextBlock pitchVelocityText;
    internal global::Avalonia.Controls.RadioButton mphRadioButton;
    internal global::Avalonia.Controls.RadioButton kphRadioButton;
    internal global::Avalonia.Controls.TabItem videoTabItem;
    internal global::Avalonia.Controls.TextBlock videoQualityText;
    internal global::Avalonia.Controls.TextBlock clearVideoCacheOnCloseTextBlock;
    internal global::Avalonia.Controls.RadioButton clearVideoCacheOnCloseYesRadioButton;
    internal global::Avalonia.Controls.RadioButton clearVideoCacheOnCloseNoRadioButton;
    internal global::Avalonia.Controls.Button applyButton;
    internal global::Avalonia.Controls.Button cancelButton;

    /// <summary>
    /// Loads the XAML only when loadXaml is true, then resolves each named element by its x:Name
    /// string.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        settingsTabControl = nameScope?.Find<global::Avalonia.Controls.TabControl>("settingsTabControl");
        generalTabItem = nameScope?.Find<global::Avalonia.Controls.TabItem>("generalTabItem");
        appDataDir = nameScope?.Find<global::Avalonia.Controls.TextBlock>("appDataDir");
        videoCacheFolder = nameScope?.Find<global::Avalonia.Controls.TextBlock>("videoCacheFolder");
        resetVideoCachePathButton = nameScope?.Find<global::Avalonia.Controls.Button>("resetVideoCachePathButton");
        clearVideoCachePathButton = nameScope?.Find<global::Avalonia.Controls.Button>("clearVideoCachePathButton");
        diskUsageText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("diskUsageText");
        folderLocationWarningTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("folderLocationWarningTextBlock");
        logFilesTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("logFilesTextBlock");
        openFolderButton = nameScope?.Find<global::Avalonia.Controls.Button>("openFolderButton");
        deleteFilesButton = nameScope?.Find<global::Avalonia.Controls.Button>("deleteFilesButton");
        pitchVelocityText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("pitchVelocityText");
        mphRadioButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("mphRadioButton");
        kphRadioButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("kphRadioButton");
        videoTabItem = nameScope?.Find<global::Avalonia.Controls.TabItem>("videoTabItem");
        videoQualityText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("videoQualityText");
        clearVideoCacheOnCloseTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("clearVideoCacheOnCloseTextBlock");
        clearVideoCacheOnCloseYesRadioButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("clearVideoCacheOnCloseYesRadioButton");
        clearVideoCacheOnCloseNoRadioButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("clearVideoCacheOnCloseNoRadioButton");
        applyButton = nameScope?.Find<global::Avalonia.Controls.Button>("applyButton");
        cancelButton = nameScope?.Find<global::Avalonia.Controls.Button>("cancelButton");
    }

    public SettingsControl()
    {
        // Must run before the culture listener is registered, because that callback dereferences
        // the fields without null checks.
        InitializeComponent();

        // Subscribes with this control as the listener, and the callback re-reads every label from
        // Master, so all visible text follows the current culture.
        AppContainer.Current.GetInstance<ILocalizationStateProvider>().CurrentCultureChanged.Listen(this, () =>
        {
            generalTabItem.Header = Master.General;
            videoTabItem.Header = Master.Video;
            // The title is also written straight into the header's content presenter, which helps
            // only once the tab's template has created that presenter.
            SetTabTitle(generalTabItem, Master.General);
            SetTabTitle(videoTabItem, Master.Video);
            pitchVelocityText.Text = Master.PitchVelocity + Master.Colon;
            videoQualityText.Text = Master.VideoQuality + Master.Colon;
            appDataDir.Text = Master.AppDataDir + Master.Colon;
            videoCacheFolder.Text = Master.VideoCacheFolder + Master.Colon;
            folderLocationWarningTextBlock.Text = Master.VideoCacheFolderLocationWarning;
            applyButton.Content = Master.Apply;
            cancelButton.Content = Master.Cancel;
            resetVideoCachePathButton.Content = Master.Reset;
            clearVideoCachePathButton.Content = Master.Clear;
            mphRadioButton.Content = Master.MPH;
            kphRadioButton.Content = Master.KPH;
            openFolderButton.Content = Master.OpenFolder;
            deleteFilesButton.Content = Master.DeleteFiles;
            logFilesTextBlock.Text = Master.LogFiles;
            clearVideoCacheOnCloseYesRadioButton.Content = Master.MessageBoxYes;
            clearVideoCacheOnCloseNoRadioButton.Content = Master.MessageBoxNo;
            clearVideoCacheOnCloseTextBlock.Text = Master.ClearVideoCacheOnClose;
            diskUsageText.Text = Master.DiskUsage + Master.Colon;
        });
    }

    /// <summary>
    /// Returns without change when the tab is null, when it has no Presenter yet, or when no
    /// ContentPresenter is among the presenter's visual children; otherwise only the first one
    /// found is set.
    /// </summary>
    private static void SetTabTitle(TabItem tabItem, string title)
    {
        if (tabItem == null)
        {
            return;
        }

        var headerPresenter = tabItem.Presenter;
        var contentPresenter = headerPresenter?.GetVisualChildren().OfType<ContentPresenter>().FirstOrDefault();
        if (contentPresenter != null)
        {
            contentPresenter.Content = title;
        }
    }

    /// <summary>
    /// use <see cref="FolderSizeToGbConverter"/> to display the folder size with " GB" suffix
    /// </summary>
    public static IValueConverter FolderSizeToGbConverter { get; } =
        new FuncValueConverter<double, string>(size => $"{size} GB");

    /// <summary>
    /// use <see cref="FolderSizeRatioColorConverter"/> to convert the ratio to a color, and adjusting the color based on the ratio
    /// - ratio below 0.1 (red)
    /// - ratio below 0.3 (orange)
    /// - else (green)
    /// </summary>
    public static IValueConverter FolderSizeRatioColorConverter { get; } =
        new FuncValueConverter<double, Brush>(ratio =>
        {
            // Example: 0.05 gives red and 0.2 gives orange, while exactly 0.3 gives green because
            // the check is a strict less-than.
            if (ratio < 0.1)
            {
                return new SolidColorBrush(Colors.Red, 1d);
            }

            return ratio < 0.3 ? new SolidColorBrush(Colors.Orange, 1d) : new SolidColorBrush(Colors.Green, 1d);
        });

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);

        // Titles are pushed again on attach, since the header presenters may not have existed when
        // the constructor or the culture callback ran.
        SetTabTitle(generalTabItem, Master.General);
        SetTabTitle(videoTabItem, Master.Video);
    }

    private CompositeDisposable _vmSubscriptions;

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // Drops the previous view model's subscriptions so its command can no longer open dialogs
        // for this control.
        _vmSubscriptions?.Dispose();
        _vmSubscriptions = new CompositeDisposable();

        // In the designer the new set stays empty and nothing is subscribed.
        if (Design.IsDesignMode)
        {
            return;
        }

        if (DataContext is SettingsViewModel vm)
        {
            _vmSubscriptions.Add(vm.ChooseVideoCachePathCommand.SubscribeAsync(async _ =>
            {
                // Re-reads DataContext when the command fires, so the current view model is used
                // rather than the captured one.
                if (DataContext is not SettingsViewModel vm) return;
                OpenFolderDialog dialog = new()
                {
                    Directory = vm.VideoCachePath,
                };

                // The dialog owner is the parent's visual root cast to Window, and is null when
                // that root is not a window.
                var selectedFolder = await dialog.ShowAsync((Parent as Visual)?.GetVisualRoot() as Window);
                // A null or empty result, which includes a canceled dialog, leaves the cache path
                // unchanged.
                if (string.IsNullOrEmpty(selectedFolder))
                {
                    return;
                }

                var canSetVideoCacheFolder = await vm.CanSetVideoCacheFolder(selectedFolder);
                // Only a true result from the view model's check applies the folder.
                if (canSetVideoCacheFolder is true)
                {
                    vm.TrySetVideoCacheFolder(selectedFolder);
                }
            }));

            // WhenAnyValue also emits the current value, so a view model that is already closed
            // resets the selection at once; afterwards every close returns to the first tab.
            _vmSubscriptions.Add(vm.WhenAnyValue(vm => vm.IsOpened).Where(w => !w).Subscribe(_ => { settingsTabControl.SelectedIndex = 0; }));
        }
    }

    /// <summary>
    /// Async void click handler, so an exception thrown after the await is not returned to any
    /// caller.
    /// </summary>
    private async void ChooseDataDir_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is not SettingsViewModel vm) return;
        OpenFolderDialog dialog = new()
        {
            Directory = vm.UserAppDataDir,
        };

        var selectedFolder = await dialog.ShowAsync(VisualRoot as Window);
        // The dialog result is handed over unchecked, including a null result from a canceled
        // dialog.
        await vm.SelectUserAppDataDir(selectedFolder);
    }
}
