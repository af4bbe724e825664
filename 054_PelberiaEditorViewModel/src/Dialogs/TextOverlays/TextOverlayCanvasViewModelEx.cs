using System.Collections.Immutable;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Data;
using DynamicData;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

/// <summary>
/// The Editor's text overlay canvas: shows the overlays of the clip the player plays, saves them
/// through <see cref="TextOverlayShapeController"/> when the clip changes or the canvas closes, and
/// keeps the overlay toolbar and the bulk text overlay look in the user's text overlay options.
/// </summary>
public class TextOverlayCanvasViewModelEx : TextOverlayCanvasViewModel, ITextOverlayCanvasSaver, ISimpleTextOverlayProvider
{
    private readonly TextOverlayShapeController _shapeController;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    private readonly IEventSubscription _contentChangedSubscription;
    private readonly IEventSubscription _overlayUpdatedSubscription;
    private CustomerClipRowBaseViewModel? _content;
    private string? _toolbarSportId;

    public TextOverlayCanvasViewModelEx(IPlatformDialogService platformDialogService,
                                        ITextOverlayMediaPlayer player,
                                        ITextOverlayClickOperationsProvider clickOperationsProvider,
                                        ISchedulerProvider schedulerProvider,
                                        ITextOverlayShapesClipboard textOverlayShapesClipboard,
                                        ITextOverlayShapeFactory shapeFactory,
                                        ITextOverlayRegistryService overlayRegistry,
                                        IBulkTextOverlayService bulkTextOverlayService,
                                        IUserConfigurationService userConfigurationService,
                                        InfrastructureBroker infrastructureBroker,
                                        AppBroker appBroker)
        : base(platformDialogService, player, clickOperationsProvider, schedulerProvider, textOverlayShapesClipboard, shapeFactory)
    {
        _userConfigurationService = userConfigurationService;
        _infrastructureBroker = infrastructureBroker;
        _appBroker = appBroker;
        // The canvas's shapes are built headless from the clip and then shown; the bulk overlays are
        // refreshed on each clip change, not live.
        _shapeController = new TextOverlayShapeController(overlayRegistry, shapeFactory, bulkTextOverlayService,
            userConfigurationService.Options,
            new HeadlessBulkTextOverlayShapeHandler(shapeFactory, new List<Pelberia.Client.Skia.Shapes.Interfaces.IShape>(), TextOverlayDefaults.CanvasSize),
            false);
        _contentChangedSubscription = infrastructureBroker.EventManager.GetEvent<MediaPlayerContentChangedEvent>()
            .Subscribe(args => _ = OnContentChanged(args.NewContent as CustomerClipRowBaseViewModel), ThreadOption.UIThread);
        // A new layout written into the shown slide's stored text (its template changed) is read again.
        _overlayUpdatedSubscription = infrastructureBroker.EventManager.GetEvent<TextOverlaySubtitleUpdatedEvent>()
            .Subscribe(args => { if (ReferenceEquals(args.Content, _content)) _ = OnContentChanged(_content, reload: true); }, ThreadOption.UIThread);
        ChangeImageFromClipboardCommand = ReactiveCommand.CreateFromTask(DoChangeImageFromClipboard, this.WhenAnyValue(x => x.IsReadOnly, ro => !ro));
        var isSlide = this.WhenAnyValue(x => x.IsSlideMode);
        SaveSlideAsTemplateCommand = ReactiveCommand.CreateFromTask(DoSaveSlideAsTemplate, isSlide);
        ChangeSlideTemplateCommand = ReactiveCommand.CreateFromTask(DoChangeSlideTemplate, isSlide);
        // The bar's text box pauses the player while the clip's text overlay is typed; leaving the box
        // closes its flyout, keeping the text, as Enter and Tab do.
        SimpleTextOverlayTextBoxGotFocusCommand = CreateCommand(() => MediaPlayer.Pause());
        SimpleTextOverlayTextBoxLostFocusCommand = CreateCommand(DoCloseEditTextOverlayButtonFlyout);
    }

    /// <summary>
    /// The image of the selected image shape is taken from the image on the clipboard (written to
    /// a file, as a browsed image is a file).
    /// </summary>
    public ICommand ChangeImageFromClipboardCommand { get; }

    /// <summary>
    /// The canvas shows a slide (a slide's overlays are its layout).
    /// </summary>
    public bool IsSlideMode => _content?.IsSlide == true;

    /// <summary>
    /// A slide without an image is drawn on the canvas's background colour, which it may change.
    /// </summary>
    public bool CanChangeSlideColor => _content is SlideRowViewModel { HasImage: false };

    /// <summary>
    /// The slide's layout (its overlays) is kept as a slide layout template under a name the user gives.
    /// </summary>
    public ICommand SaveSlideAsTemplateCommand { get; }

    /// <summary>
    /// The slide's auto title dialog, where a slide layout template is picked for it.
    /// </summary>
    public ICommand ChangeSlideTemplateCommand { get; }

    public override ISimpleTextOverlayProvider SimpleTextOverlayProvider => this;

    public override bool CanUserEditSimpleTextOverlay => _content?.CanEditSimpleTextOverlay == true;

    /// <summary>
    /// The simple text overlay of the clip on the canvas (empty with no clip).
    /// </summary>
    public string SimpleTextOverlay
    {
        get => _content?.SimpleTextOverlay ?? string.Empty;
        set
        {
            if (_content is not null)
            {
                _content.SimpleTextOverlay = value;
                this.RaisePropertyChanged();
            }
        }
    }

    private async Task OnContentChanged(CustomerClipRowBaseViewModel? newContent, bool reload = false)
    {
        if (ReferenceEquals(newContent, _content) && !reload)
        {
            return;
        }

        // The leaving clip's overlays are saved before the canvas takes the next clip's; a reload
        // drops the shown shapes for the clip's newly stored ones.
        if (!reload)
        {
            await SaveTextOverlayIfDirty();
        }
        _content = newContent;
        // A clip's stored overlays are read into the registry the first time the canvas shows it,
        // and again on a reload.
        if (newContent is not null && (reload || _shapeController.GetOverlayInfo(newContent) is null) &&
            (newContent.HasTextOverlayJson || newContent is SlideRowViewModel { HasImage: false }))
        {
            await _shapeController.Load(newContent.EditId, new Pelberia.Editor.Model.TextOverlay.TextOverlayWithClipId(newContent.GetModel()));
        }

        var (isDirty, _, shapes, background) = _shapeController.CreateShapes(newContent, Shapes.Items.ToList());
        Shapes.Edit(list =>
        {
            list.Clear();
            list.AddRange(shapes);
        });
        BackgroundColor = background;
        IsDirty = isDirty;
        LoadToolBarSetup(newContent?.SportsData?.Sport);
        this.RaisePropertyChanged(nameof(CanUserEditSimpleTextOverlay));
        this.RaisePropertyChanged(nameof(SimpleTextOverlay));
        this.RaisePropertyChanged(nameof(IsSlideMode));
        this.RaisePropertyChanged(nameof(CanChangeSlideColor));
    }

    private async Task DoChangeImageFromClipboard()
    {
        var clipboard = _infrastructureBroker.Container.GetServiceOrDefault<IClipboardProvider>();
        var fileSystem = _infrastructureBroker.Container.GetServiceOrDefault<IFileSystemHelper>();
        if (clipboard is null || fileSystem is null || !await clipboard.HasClipboardImage())
        {
            return;
        }

        var image = await clipboard.GetClipboardImage();
        if (image is not { Length: > 0 })
        {
            return;
        }

        var folder = Path.Combine(Path.GetTempPath(), "ImageCache");
        fileSystem.DirectoryEnsureExists(folder);
        var path = Path.Combine(folder, Path.GetRandomFileName() + ".png");
        await fileSystem.WriteAllBytesAsync(path, image);
        ImageProperties.ImagePath.Value = path;
        ImageProperties.ImageOriginalFileName.Value = Path.GetFileNameWithoutExtension(path);
    }

    private async Task DoSaveSlideAsTemplate()
    {
        if (_content is not SlideRowViewModel slide)
        {
            return;
        }

        await SaveTextOverlayIfDirty();
        var viewModel = new EnterNameDialogViewModel("Save Slide as Template", slide.Title ?? string.Empty, string.Empty,
            EnterNameDialogViewModel.StringNotEmptyValidation, _infrastructureBroker, _appBroker);
        var name = await _infrastructureBroker.DialogService.OpenEnterNameDialogAsync(viewModel);
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        // A text slide has no image id (its SlideId is empty, which the repository refuses): its row's id names the template.
        await _infrastructureBroker.Container.GetService<ISlideLayoutTemplatesRepository>().Add(slide.HasImage ? slide.SlideId : slide.GetModel().TransientId, name, slide.TextOverlayJson);
    }

    private async Task DoChangeSlideTemplate()
    {
        if (_content is not { IsSlide: true } slide)
        {
            return;
        }

        await SaveTextOverlayIfDirty();
        await _infrastructureBroker.Container.GetService<IAutoTitleService>().TryAutoTile([slide]);
    }

    public async Task SaveTextOverlayIfDirty(bool stopTimer = true, bool startTimer = true)
    {
        if (!IsDirty || _content is null)
        {
            return;
        }

        await _shapeController.Save(_content, Shapes.Items.ToList(), BackgroundColor);
        IsDirty = false;
    }

    /// <summary>
    /// The canvas may always close; its unsaved overlays are saved first.
    /// </summary>
    public async Task<bool> GetClosingTask()
    {
        await SaveTextOverlayIfDirty();
        return true;
    }

    /// <summary>
    /// The look of the one selected bulk text overlay becomes the default of new bulk overlays.
    /// </summary>
    protected override async Task DoSaveBulkTextOverlayProperties()
    {
        var shape = SelectedShapes.OfType<BulkTextOverlayShape>().Single();
        var appearance = new TextOverlayCanvasShapeAppearanceData();
        appearance.SetAndCollectAppearance(shape, shape.Configuration);
        _userConfigurationService.Options.Current.Update(o => o.DefaultBtoShapeAppearanceData = appearance);
        await _userConfigurationService.SaveTextOverlayOptions();
    }

    protected override async Task<string?> AskForName(string currentToolItemName)
    {
        var viewModel = new EnterNameDialogViewModel("Rename Tool", currentToolItemName, string.Empty,
            EnterNameDialogViewModel.StringNotEmptyValidation, _infrastructureBroker, _appBroker);
        return await _infrastructureBroker.DialogService.OpenEnterNameDialogAsync(viewModel);
    }

    protected override void RequestSaveToolbar() => _ = SaveToolBarSetup();

    /// <summary>
    /// The toolbar is kept per sport of the clip on the canvas.
    /// </summary>
    protected override async Task SaveToolBarSetup()
    {
        if (string.IsNullOrEmpty(_toolbarSportId))
        {
            return;
        }

        var tools = TextOverlayMenuTools.Select(t => new OverlayToolData
                                         {
                                             ItemName = t.Name,
                                             Kind = t.Kind,
                                             ShapeType = t.ShapeType,
                                             AppearanceData = t.AppearanceData,
                                         })
                                        .ToImmutableArray();
        var sportId = _toolbarSportId;
        _userConfigurationService.Options.Current.Update(o => o.TextOverlayToolbarSetupPerSportIdDictionary =
            (o.TextOverlayToolbarSetupPerSportIdDictionary ?? ImmutableDictionary<string, ImmutableArray<OverlayToolData>>.Empty)
            .SetItem(sportId, tools));
        await _userConfigurationService.SaveTextOverlayOptions();
    }

    /// <summary>
    /// The tool library is the sport's default tools (the clip's sport names one of the user's
    /// sports); the toolbar is the one saved for the sport, else the library's initial tools.
    /// </summary>
    private void LoadToolBarSetup(string? sportId)
    {
        if (string.IsNullOrEmpty(sportId) || sportId == _toolbarSportId)
        {
            return;
        }

        _toolbarSportId = sportId;
        var sport = _infrastructureBroker.Container.GetServiceOrDefault<IUserContext>()?.Current?.Sports?.FirstOrDefault(s => s.Name == sportId);
        DefaultOverlayLibraryItems = this.CreateDefaultOverlayTools(sport).ToList();
        var saved = _userConfigurationService.Options.Current.TextOverlayOptions.TextOverlayToolbarSetupPerSportIdDictionary;
        if (saved is null || !saved.TryGetValue(sportId, out var tools))
        {
            TextOverlayMenuTools.Clear();
            TextOverlayMenuTools.AddRange(DefaultOverlayLibraryItems.Where(x => x.IsInitial).Select(CloneToolFromPrototype));
            return;
        }

        TextOverlayMenuTools.Clear();
        foreach (var tool in tools)
        {
            TextOverlayMenuTools.Add(new OverlayLibraryItemViewModel(this, tool.Kind, tool.ShapeType, GetPropertiesFor(tool.ShapeType))
            {
                Name = tool.ItemName,
                AppearanceData = tool.AppearanceData,
            });
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _contentChangedSubscription.Dispose();
            _overlayUpdatedSubscription.Dispose();
            _shapeController.Dispose();
        }

        base.Dispose(disposing);
    }
}
