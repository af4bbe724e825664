/*
 * Builds the native menus for an AppMenuViewModel: Build assembles the main bar (Edit, View,
 * Tools, Window, Help), and BuildAppMenu builds the application menu with New, recents, Import and
 * account entries. Each item is bound to a command or check state on the view model, and check
 * items and visibility-tracked items register their subscriptions in one shared
 * CompositeDisposable. Build caches its result, so later calls reuse the same menu, while
 * BuildAppMenu creates a fresh menu on each call. The recents submenu is rebuilt whenever the view
 * model's recent-items collection changes.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DynamicData.Binding;
using ReactiveUI;
using System.Reactive.Disposables;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Resources;
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using Key = Avalonia.Input.Key;

namespace Pelberia.Editor.View.Utilities;

public class NativeMenuBuilder : ReactiveObject
{
    private readonly AppMenuViewModel _appMenu;
    /// <summary>
    /// Cache filled by the first Build call; it stays null until then.
    /// </summary>
    private NativeMenu? _menu;

    private bool _isTaggingEnabled;
    /// <summary>
    /// Raises a ReactiveUI property change only when the value actually changes; EnableTagging and
    /// DisableTagging are its only setters.
    /// </summary>
    private bool IsTaggingEnabled
    {
        get => _isTaggingEnabled;
        set => this.RaiseAndSetIfChanged(ref _isTaggingEnabled, value);
    }

    /// <summary>
    /// Collects the view-model subscriptions made for check marks and visibility-tracked items so
    /// they are owned in one place.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();

    public NativeMenuBuilder(AppMenuViewModel appMenu)
    {
        _appMenu = appMenu;
    }

    public NativeMenu Build()
    {
        // Returning the cached menu keeps a second call from creating duplicate items and
        // duplicate subscriptions.
        if (_menu != null) return _menu;

        _menu = CreateNativeMenu()
            .AddMenuItem(new EditMenuItem(_appMenu.MenuEditEnabledCommand))
            .AddMenuItemWithVisibility(CreateViewMenu())
            .AddMenuItemWithVisibility(CreateToolsMenu())
            .AddMenuItem(new WindowMenuItem())
            .AddMenuItem(CreateHelpMenu());

        return _menu;

    }

    public void EnableTagging(TaggingTemplateDialogViewModel? taggingDialog = null)
    {
        // Passing nothing, or null, throws ArgumentNullException; the dialog is only checked, not
        // stored.
        if(taggingDialog == null) throw new ArgumentNullException(nameof(taggingDialog));
        IsTaggingEnabled = true;
    }

    public void DisableTagging()
    {
        IsTaggingEnabled = false;
    }


    private NativeMenuItem CreateViewMenu()
    {
        // Check items track view-model flags. The two under Hide Playback Buttons follow the
        // auto-hide settings, while Full Screen and Theater Mode follow IsFullScreenMode and
        // IsTheaterMode. Through their configure callbacks, those two also show the hotkey's
        // converted gesture (Item2 of the result), which stays null when no hotkey is set. Passing
        // negate false makes each check mark equal its flag.
        var menu = CreateSubMenu(
            "View",
            _appMenu.MenuEnabledCommand)
            .AddMenuItem("Refresh", _appMenu.ViewRefreshCommand, icon: "Refresh")
            .AddSeparator()
            .AddMenuItem("Messages", _appMenu.ViewMessagesPaneCommand, icon: "Chat")
            .AddMenuItem("Deleted Edits", _appMenu.ViewDeletedEditsPaneCommand, icon: "Restore20")
            .AddSeparator()
            .AddMenuItem(
                CreateSubMenu("Hide Playback Buttons",
                    _appMenu.MenuEnabledCommand)
                    .AddCheckMenuItem("Standard",
                        _appMenu.ToggleAutoHidePlayerControlsForNonFullScreenCommand, _appMenu, _subscriptions,
                        x => x.AutoHidePlayerControlsForNonFullScreen)
                    .AddCheckMenuItem("Full Screen",
                        _appMenu.ToggleAutoHidePlayerControlsForFullScreenCommand, _appMenu, _subscriptions,
                        x => x.AutoHidePlayerControlsForFullScreen))
            .AddCheckMenuItem("Full Screen", _appMenu.ViewFullScreenCommand, _appMenu, _subscriptions,
                x => x.IsFullScreenMode, x => x.Gesture = _appMenu.ViewFullScreenHotKey?.TryGetAvaloniaKeyGesture().Item2,
                false
            )
            .AddCheckMenuItem("Theater Mode", _appMenu.ViewTheaterModeCommand, _appMenu, _subscriptions,
                x => x.IsTheaterMode, x => x.Gesture = _appMenu.ViewTheaterModeHotKey?.TryGetAvaloniaKeyGesture().Item2,
                false)
            .AddSeparator()
            .AddMenuItem("Zoom In", _appMenu.ViewZoomInCommand)
            .AddMenuItem("Zoom Out", _appMenu.ViewZoomOutCommand);

        return menu;
    }

    private NativeMenuItem CreateToolsMenu()
        => CreateSubMenu("Tools", _appMenu.MenuEnabledCommand)
            .AddMenuItem("Options...", _appMenu.ToolsOptionsCommand, icon: "SettingsCog");

    /// <summary>
    /// The Help root has no command; its link entries all share HelpNavigateLink and differ only in
    /// the HelpLink passed as command parameter.
    /// </summary>
    private NativeMenuItem CreateHelpMenu()
        => CreateSubMenu("Help", null)
            .AddMenuItem(CreateSubMenu("Tutorials", _appMenu.MenuEnabledCommand, "Tutorials")
                .AddMenuItem("Videos", _appMenu.HelpNavigateLink, HelpLink.Videos)
                .AddMenuItem("Articles", _appMenu.HelpNavigateLink, HelpLink.FeatureArticles)
                .AddMenuItem("Webinars", _appMenu.HelpNavigateLink, HelpLink.Webinars))
            .AddMenuItem("What's New", _appMenu.OpenLearningPanelCommand)
            .AddMenuItem("Release Notes", _appMenu.HelpNavigateLink, HelpLink.ReleaseNotes)
            .AddMenuItem("System Requirements", _appMenu.HelpNavigateLink, HelpLink.SystemRequirements)
            .AddMenuItem(
                CreateSubMenu("Info Buttons", _appMenu.MenuEnabledCommand, "Info")
                    .AddMenuItem("Hide All", _appMenu.HideInfoButtonsCommand)
                    .AddMenuItem("Restore All", _appMenu.RestoreInfoButtonsCommand))
            .AddMenuItem(_appMenu.AboutMenuString, _appMenu.HelpAboutCommand)
            .AddMenuItem("Submit Feedback", _appMenu.HelpNavigateLink, HelpLink.SubmitFeedback);

    public NativeMenu BuildAppMenu()
    {
        // Unlike Build, nothing is cached here, so each call yields a new menu and adds further
        // subscriptions for the three visibility-tracked entries. Quit is fixed to Meta+Q, while
        // the live-capture and import-video gestures come from configurable hotkeys and stay null
        // when those are unset.
        var appMenu = CreateNativeMenu()
            .AddMenuItem("About Synergy Editor", _appMenu.HelpAboutCommand)
            .AddMenuItem("Check For Updates...", _appMenu.CheckForUpdatesCommand)
            .AddSeparator()
            .AddMenuItem(CreateSubMenu("New", _appMenu.MenuEnabledCommand)
                .AddMenuItem(Strings.CustomEditMenu, _appMenu.FileCreateCustomEditCommand, icon: "CustomEdit")
                .AddMenuItem(Strings.TimelineMenu, _appMenu.FileCreateSourceEditCommand, icon: "Timeline")
                .AddMenuItem(Strings.TaggingTemplateMenu, _appMenu.TaggingCreateNewTemplateCommand, icon: "TaggingTemplate")
                .AddMenuItem(Strings.LiveCaptureMenu, _appMenu.FileCreateLiveCaptureEditCommand, gesture: _appMenu.NewLiveCaptureKey?.TryGetAvaloniaKeyGesture().Item2, icon: "StartLiveCapture")
            )
            .AddMenuItem(CreateRecentsMenu())
            .AddMenuItem(CreateSubMenu("Import", _appMenu.MenuEnabledCommand)
                .AddMenuItem(Strings.ImportEditMenu, _appMenu.FileImportEditCommand)
                .AddMenuItem(Strings.ImportTaggingTemplateMenu, _appMenu.FileImportTaggingTemplateCommand)
                .AddMenuItem(Strings.ImportVideoShortMenu, _appMenu.FileCreateImportVideoCommand, gesture: _appMenu.ImportVideoHotKey?.TryGetAvaloniaKeyGesture().Item2, icon: "ImportVideo")
            )
            .AddMenuItemWithVisibility(_subscriptions, Strings.ChangeSportMenu, _appMenu.FileChangeSportCommand)
            .AddMenuItemWithVisibility(_subscriptions, "New Bralavan Login", _appMenu.FileReconnectSacsCommand)
            .AddMenuItemWithVisibility(_subscriptions, "Synergy Site", _appMenu.HelpNavigateLink, HelpLink.TeamSite, icon: "SynergyLogo")
            .AddMenuItem("Log Out", _appMenu.FileLogOutCommand)
            .AddSeparator()
            .AddMenuItem("Quit Synergy Editor", _appMenu.FileExitCommand, gesture: new KeyGesture(Key.Q, KeyModifiers.Meta))
            ;


        return appMenu;
    }

    private NativeMenuItem CreateRecentsMenu()
    {
        // The root item is created once and returned; only its Menu is swapped later.
        var root = CreateSubMenu("Open Recents", _appMenu.MenuEnabledCommand);

        // StartWith emits one tick immediately so the submenu is filled at build time, and each
        // collection change after that triggers a full rebuild rather than an incremental edit.
        _appMenu.RecentlyOpenItems.ObserveCollectionChanges().Select(_ => Unit.Default).StartWith(Unit.Default).Subscribe(c =>
        {
            // A new menu is filled first and assigned to the root only after all items are added.
            var recentsMenu = new NativeMenu();
            if (_appMenu.RecentlyOpenItems != null)
            {
                foreach (var item in _appMenu.RecentlyOpenItems)
                {
                    recentsMenu.AddMenuItem(item.ToNativeMenuItem());
                }
            }

            root.Menu = recentsMenu;
        });

        return root;
    }

    private static NativeMenu CreateNativeMenu() => new NativeMenu();

    /// <summary>
    /// Every submenu starts with an empty NativeMenu, which the NativeMenuItem extensions rely on
    /// when they add children through Menu; a null icon name yields no bitmap.
    /// </summary>
    private static NativeMenuItem CreateSubMenu(string header, System.Windows.Input.ICommand? command, string? icon = null) => new NativeMenuItem
    {
        Header = header,
        Menu = new NativeMenu(),
        Command = command,
        Icon = icon.ToBitmapForMenu()
    };

    private static NativeMenuItem CreateSubMenuAndConfigure(string header, Action<NativeMenuItem> configure)
    {
        var root = new NativeMenuItem
        {
            Header = header,
            Menu = new NativeMenu()
        };

        configure(root);
        return root;
    }

    private void Wire<T>(Expression<Func<AppMenuViewModel, T>> whenValue, Action<T> action) =>
        _appMenu.WhenAnyValue(whenValue).Subscribe(action).DisposeWith(_subscriptions);
}
