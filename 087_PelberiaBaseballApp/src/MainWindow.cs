using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Diagnostics;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using LightInject;
using ReactiveUI;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Security;
using Pelberia.Controls;
using Pelberia.Controls.Behaviors;
using Pelberia.Controls.Converters;
using Pelberia.Controls.Extensions;
using Pelberia.Controls.Wrappers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;

#pragma warning disable CA1416

namespace Pelberia.Baseball.App;

public sealed class MainWindow : SynergyWindow
{
    private const int MaxNewSharedReportsCount = 99;

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Panel logo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.StackPanel comboboxesStackPanel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.TextBlock VideoModeTextBlock;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Button PlaybackButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Button EditButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Button CompareVideosButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal Pelberia.Controls.WatermarkDropDown AssetTypeFilter;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal Pelberia.Controls.WatermarkDropDown PreRollCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal Pelberia.Controls.WatermarkDropDown CompareCombo;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Button LanguageSwitch;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.StackPanel menuStackPanel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.RadioButton PitchSprayButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Label PitchSprayIconLabel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.RadioButton ReportsButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Label ReportsIconLabel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.RadioButton MultiPracticeButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Label MultiPracticeIconLabel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.RadioButton SavedReportsButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Label SavedReportsIconLabel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Grid ReportsBadgePanel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.RadioButton PracticeButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Label PracticeIconLabel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.RadioButton SingleGameButton;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.Label SingleGameIconLabel;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem settingsMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem aboutMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem checkForUpdatesMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem helpMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem releaseNotesMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem videoGuidesMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem uploadScheduleMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem accountManagementMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem logoutMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.MenuItem exitMenuItem;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal Pelberia.Controls.RoutedViewHost router;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal Pelberia.Controls.OverlayControl aboutSynergy;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal Pelberia.Controls.OverlayControl messageBoxOverlay;

    public MainWindow()
    {
        Title = AppVersion.Current.ToVersionTitleFull;

        InitializeComponent();
        LocalizationHelper.SetFontFamily(this);

        Observable.FromEventPattern(handler => Opened += handler, handler => Opened -= handler)
            .Take(1)
            .Subscribe(_ =>
            {
                RestoreWindowState();
            });

        App.AttachDevTools(this);

        InitMessageBox();

        ClosingAsync += async (sender, args) =>
        {
            var viewModel = DataContext as MainViewModel;
            var canCloseWindow = await viewModel.CanCloseWindowAsync();
            if (canCloseWindow)
            {
                await viewModel.OnClosingAsync(new WindowWrapper(this));
            }

            args.Cancel = !canCloseWindow;
        };

        var localizationStateProvider = AppContainer.Current.GetInstance<ILocalizationStateProvider>();
        localizationStateProvider.CurrentCultureChanged.Listen(this, () =>
        {
            LocalizationHelper.SetFontFamily(this);

            VideoModeTextBlock.Text = Master.VideoModeText;
            EditButton.Content = Master.Editor;
            PlaybackButton.Content = Master.PlayerModeText;
            CompareVideosButton.Content = Master.CompareVideoBackplayer;

            settingsMenuItem.Header = Master.Settings;
            aboutMenuItem.Header = Master.About;
            checkForUpdatesMenuItem.Header = Master.CheckForUpdates;
            helpMenuItem.Header = Master.Help;
            releaseNotesMenuItem.Header = Master.ReleaseNotes;
            videoGuidesMenuItem.Header = Master.VideoGuides;
            uploadScheduleMenuItem.Header = Master.UploadSchedule;
            accountManagementMenuItem.Header = Master.AccountManagement;
            logoutMenuItem.Header = Master.Logout;
            exitMenuItem.Header = Master.Exit;

            //App localization
            ToolTip.SetTip(PitchSprayButton, Master.MultigameToolTip);
            ToolTip.SetTip(ReportsButton, Master.ReportsTooltip);
            ToolTip.SetTip(MultiPracticeButton, Master.MultiPracticeToolTip);
            ToolTip.SetTip(SingleGameButton, Master.SingleGame);
            ToolTip.SetTip(SavedReportsButton, Master.SavedReports);
            ToolTip.SetTip(CompareVideosButton, Master.CompareVideoBackplayer);
            ToolTip.SetTip(PracticeButton, Master.PracticeGameTooltip);

            PitchSprayIconLabel.Content = Master.MultigameToolTip;
            ReportsIconLabel.Content = Master.ReportsTooltip;
            MultiPracticeIconLabel.Content = Master.MultiPracticeToolTip;
            SingleGameIconLabel.Content = Master.SingleGame;
            SavedReportsIconLabel.Content = Master.SavedReports;
            PracticeIconLabel.Content = Master.PracticeGameTooltip;

            var busyIndicator = router.GetVisualDescendants().OfType<Pelberia.Controls.BusyIndicator>().FirstOrDefault();
            if (busyIndicator != null)
            {
                busyIndicator.Content = Pelberia.Controls.Resources.Resources.PleaseWait;
            }
            
            UpdateTitle();
        });

        this.GetObservable(DataContextProperty)
            .OfType<MainViewModel>()
            .Select(vm => vm.WhenAnyValue(x => x.IsOffline))
            .Switch()
            .ObserveOnUI()
            .Subscribe(_ =>
            {
                UpdateTitle();
            });

        this.ReportsBadgePanel.GetObservable(IsVisibleProperty).Subscribe(isVisible =>
        {
            menuStackPanel.Margin = new Thickness(menuStackPanel.Margin.Left, isVisible ? 5 : 0, menuStackPanel.Margin.Right, menuStackPanel.Margin.Bottom);
        });

        if (!(DataContext as MainViewModel).IsBaseball)
        {
            var iconPath = $"resm:{typeof(MainWindow).Namespace}.Styles.Icons.AppIconSoftball.ico?assembly={typeof(MainWindow).Assembly.GetName().Name}";
            Icon = new WindowIcon(AssetLoader.Open(new Uri(iconPath)));
        }

        exitMenuItem.Click += (s, e) =>
        {
            Close();
        };
    }

    private void RestoreWindowState()
    {
        (DataContext as MainViewModel).RestoreWindowState(new WindowWrapper(this));
    }

    public static IValueConverter DisableAutoFocusRoutedViewHostConverter = new FuncValueConverter<IRootViewModel, bool>(currentRoute =>
        currentRoute is not VideoViewModel);

    public static IMultiValueConverter CompareComboboxMaxWidthConverter = new FuncValuesConverter<Rect, Rect, double>(static (comboboxesStackPanelBounds, menuStackPanelBounds) =>
        menuStackPanelBounds.Left
        - menuStackPanelBounds.Width
        - comboboxesStackPanelBounds.Left
        + 50);

    public static IValueConverter IsFullScreenToGridRowConverter { get; } = new FuncValueConverter<bool, int>(static value => value ? 0 : 1);

    public static IValueConverter IsFullScreenToRowSpanConverter { get; } = new FuncValueConverter<bool, int>(static value => value ? 2 : 1);

    public static IMultiValueConverter PlayListNameFormattingConverter { get; } = new FuncValuesConverter<VideoCompareMode, string, Dictionary<VideoCompareMode, string>, string>(
        static (mode, name, dict) =>
        {
            dict.TryGetValue(mode, out var postfix);
            return string.IsNullOrEmpty(postfix)
                ? name
                : $"{name} {Master.HyphensWithSpaceBothSign} {postfix}";
        });

    public static IValueConverter NewSharedReportsCountConverter { get; } = new FuncValueConverter<int, string>(static value =>
        MaxNewSharedReportsCount >= value
            ? value.ToString()
            : $"+{MaxNewSharedReportsCount}");

    public static IValueConverter NewSharedReportsCountBadgeVisibleConverter { get; } = new FuncValueConverter<int, bool>(static count =>
        count > 0);

    public static IValueConverter BadgeMarginConverter { get; } = new FuncValueConverter<object, Thickness>(static value =>
        RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
            ? new Thickness(0, 1, 0, 0)
            : new Thickness(0, 0, 0, 1));

    public static IDataTemplate PlayListNameItemTemplate { get; } = new FuncDataTemplate<object>((_, _) =>
    {
        var textBlock = new TextBlock
        {
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        textBlock.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Converter = PlayListNameFormattingConverter,
            Bindings =
            {
                new Binding("Model"),
                new Binding("Name"),
                new Binding("DataContext.PlayListNameDictionary") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Pelberia.Controls.WatermarkDropDown) } }
            }
        });
        return textBlock;
    });

    public static IControlTemplate OverlayTemplate { get; } = new FuncControlTemplate((parent, scope) =>
    {
        var contentPresenter = new ContentPresenter
        {
            Name = "PART_ContentPresenter"
        };
        scope.Register("PART_ContentPresenter", contentPresenter);
        global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.BackgroundProperty, parent.GetObservable(TemplatedControl.BackgroundProperty));
        global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.ContentProperty, parent.GetObservable(ContentControl.ContentProperty));
        global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.ContentTemplateProperty, parent.GetObservable(ContentControl.ContentTemplateProperty));
        global::Avalonia.AvaloniaObjectExtensions.Bind(contentPresenter, ContentPresenter.PaddingProperty, parent.GetObservable(TemplatedControl.PaddingProperty));

        return new Grid
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu),
            Children =
            {
                new Grid
                {
                    IsVisible = true,
                    Opacity = 0.3,
                    Background = new ImmutableSolidColorBrush(0xFF000000u),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                },
                new Border
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = contentPresenter
                }
            }
        };
    });

    public static IDataTemplate MessageboxTemplate { get; } = new FuncDataTemplate<object>((_, _) => new MessageBoxControl());

    private void UpdateTitle()
    {
        Title = AppVersion.Current.ToVersionTitleFull;

        if (DataContext is MainViewModel viewModel)
        {
            if (viewModel.IsOffline)
            {
                Title = $"{Title} {string.Format(Master.StringInSquareBracketsFormat, Master.Offline)}";
            }
        }
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = this.FindNameScope();
        this.logo = nameScope?.Find<global::Avalonia.Controls.Panel>("logo");
        this.comboboxesStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("comboboxesStackPanel");
        this.VideoModeTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("VideoModeTextBlock");
        this.PlaybackButton = nameScope?.Find<global::Avalonia.Controls.Button>("PlaybackButton");
        this.EditButton = nameScope?.Find<global::Avalonia.Controls.Button>("EditButton");
        this.CompareVideosButton = nameScope?.Find<global::Avalonia.Controls.Button>("CompareVideosButton");
        this.AssetTypeFilter = nameScope?.Find<Pelberia.Controls.WatermarkDropDown>("AssetTypeFilter");
        this.PreRollCombo = nameScope?.Find<Pelberia.Controls.WatermarkDropDown>("PreRollCombo");
        this.CompareCombo = nameScope?.Find<Pelberia.Controls.WatermarkDropDown>("CompareCombo");
        this.LanguageSwitch = nameScope?.Find<global::Avalonia.Controls.Button>("LanguageSwitch");
        this.menuStackPanel = nameScope?.Find<global::Avalonia.Controls.StackPanel>("menuStackPanel");
        this.PitchSprayButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("PitchSprayButton");
        this.PitchSprayIconLabel = nameScope?.Find<global::Avalonia.Controls.Label>("PitchSprayIconLabel");
        this.ReportsButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("ReportsButton");
        this.ReportsIconLabel = nameScope?.Find<global::Avalonia.Controls.Label>("ReportsIconLabel");
        this.MultiPracticeButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("MultiPracticeButton");
        this.MultiPracticeIconLabel = nameScope?.Find<global::Avalonia.Controls.Label>("MultiPracticeIconLabel");
        this.SavedReportsButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("SavedReportsButton");
        this.SavedReportsIconLabel = nameScope?.Find<global::Avalonia.Controls.Label>("SavedReportsIconLabel");
        this.ReportsBadgePanel = nameScope?.Find<global::Avalonia.Controls.Grid>("ReportsBadgePanel");
        this.PracticeButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("PracticeButton");
        this.PracticeIconLabel = nameScope?.Find<global::Avalonia.Controls.Label>("PracticeIconLabel");
        this.SingleGameButton = nameScope?.Find<global::Avalonia.Controls.RadioButton>("SingleGameButton");
        this.SingleGameIconLabel = nameScope?.Find<global::Avalonia.Controls.Label>("SingleGameIconLabel");
        this.settingsMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("settingsMenuItem");
        this.aboutMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("aboutMenuItem");
        this.checkForUpdatesMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("checkForUpdatesMenuItem");
        this.helpMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("helpMenuItem");
        this.releaseNotesMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("releaseNotesMenuItem");
        this.videoGuidesMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("videoGuidesMenuItem");
        this.uploadScheduleMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("uploadScheduleMenuItem");
        this.accountManagementMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("accountManagementMenuItem");
        this.logoutMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("logoutMenuItem");
        this.exitMenuItem = nameScope?.Find<global::Avalonia.Controls.MenuItem>("exitMenuItem");
        this.router = nameScope?.Find<Pelberia.Controls.RoutedViewHost>("router");
        this.aboutSynergy = nameScope?.Find<Pelberia.Controls.OverlayControl>("aboutSynergy");
        this.messageBoxOverlay = nameScope?.Find<Pelberia.Controls.OverlayControl>("messageBoxOverlay");
    }

    private void InitMessageBox()
    {
        var dataTemplateKey = "MessageboxTemplate";
        var dataTemplate = messageBoxOverlay.Resources[dataTemplateKey] as IDataTemplate;

        messageBoxOverlay.Content = dataTemplate.BuildWithInheritedDataContext();
    }
}
