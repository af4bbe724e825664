/*
 * Builds the entries of a dock group's menu and ties each one to a command from the application
 * menu. The constructor turns each app-menu command that takes a panel placement into a
 * parameterless ReactiveCommand, and each wrapper passes along the placement given at
 * construction. Every time MenuItems is enumerated, it builds new items and reads the hot keys as
 * they are at that moment. A subscription raises change notification for MenuItems whenever the
 * live-capture or import hot key changes, so bound views rebuild the items. That subscription is
 * disposed with the view model's Disposables.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Asset.DownloadClient;
using Pelberia.Asset.EncodeClient;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel;

public class DockGroupMenuViewModel : ViewModelWithSubscriptions
{
    private readonly AppMenuViewModel _appMenu;

    public ICommand CreateCustomEditCommand { get; }

    public ICommand CreateSourceEditCommand { get; }
    public ICommand CreateLiveCaptureEditCommand { get; }
    public ICommand ImportVideoCommand { get; }

    public Editor.Mvvm.IDelegateCommand CloseAllTabsCommand { get; }
    private readonly PanelPlacement _panelPlacement;

    /// <summary>
    /// Each enumeration yields new MenuItemViewModel instances, so raising PropertyChanged for
    /// MenuItems is enough to pick up new hot keys.
    /// </summary>
    public IEnumerable<MenuItemViewModel> MenuItems
    {
        get
        {
            yield return new MenuItemViewModel(Strings.NewCustomEditMenu, CreateCustomEditCommand)
            {
                IconResourceName = nameof(Images.CustomEdit),
            };

            yield return new MenuItemViewModel(Strings.NewTimelineMenu, CreateSourceEditCommand)
            {
                IconResourceName = nameof(Images.Timeline),
            };

            yield return new MenuItemViewModel(Strings.NewTaggingTemplateMenu, CreateNewTaggingTemplateCommand)
            {
                IconResourceName = nameof(Images.TaggingTemplate),
            };

            yield return new MenuItemViewModel(Strings.NewLiveCaptureMenu, CreateLiveCaptureEditCommand)
            {
                IconResourceName = nameof(Images.StartLiveCapture),
                HotKey = _appMenu.NewLiveCaptureKey,
            };

            yield return new MenuItemViewModel(Strings.ImportVideoMenu, ImportVideoCommand)
            {
                IconResourceName = nameof(Images.ImportVideo),
                HotKey = _appMenu.ImportVideoHotKey,
            };

            // The splitter separates the creation commands above it from the tab-management entry
            // below it.
            yield return MenuItemViewModel.Splitter;

            yield return new MenuItemViewModel("Close All Tabs", CloseAllTabsCommand);
        }
    }

    public ICommand CreateNewTaggingTemplateCommand { get; }
    public DockGroupMenuViewModel(AppMenuViewModel appMenu, PanelPlacement panelPlacement, Pelberia.Editor.Mvvm.IDelegateCommand closeAllTabsCommand)
    {
        _appMenu = appMenu;
        _panelPlacement = panelPlacement;
        CreateCustomEditCommand = WrapWithParam(appMenu.FileCreateCustomEditCommand);
        CreateSourceEditCommand = WrapWithParam(appMenu.FileCreateSourceEditCommand);
        CreateLiveCaptureEditCommand = WrapWithParam(appMenu.FileCreateLiveCaptureEditCommand);
        ImportVideoCommand = WrapWithParam(appMenu.FileCreateImportVideoCommand);
        CreateNewTaggingTemplateCommand = WrapWithParam(appMenu.TaggingCreateNewTemplateCommand);
        CloseAllTabsCommand = closeAllTabsCommand;

        // WhenAnyValue also emits once when the subscription starts, so one notification is raised
        // during construction.
        _appMenu.WhenAnyValue(x => x.NewLiveCaptureKey, x => x.ImportVideoHotKey)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(MenuItems));
            })
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Each CanExecuteChanged event of the wrapped command is mapped to a fresh CanExecute check
    /// against the stored placement.
    /// </summary>
    private ReactiveCommand<Unit, Unit> WrapWithParam(Pelberia.Editor.Mvvm.IDelegateCommand<PanelPlacement?> command)
    {
        var canExecuteObservable = Observable.FromEventPattern(
                h => command.CanExecuteChanged += h,
                h => command.CanExecuteChanged -= h)
            .Select(_ => Unit.Default)
            .StartWith(Unit.Default)
            .Select(p => command.CanExecute(_panelPlacement));

        // The placement is read from the readonly field, so every execution targets the placement
        // given to the constructor.
        return ReactiveCommand.Create(() => command.Execute(_panelPlacement), canExecuteObservable);
    }
    private ReactiveCommand<Unit, Unit> Wrap(Pelberia.Editor.Mvvm.IDelegateCommand command)
    {
        var canExecuteObservable = Observable.FromEventPattern(
                h => command.CanExecuteChanged += h,
                h => command.CanExecuteChanged -= h)
            .Select(p => command.CanExecute(null));

        return ReactiveCommand.Create(() => command.Execute(null), canExecuteObservable);
    }
}
