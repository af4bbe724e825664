using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System.Reactive.Disposables;
using Serilog;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// The shared state of the dialogs that bring video into the Editor: the edit to create (its
/// name, event type and game, the game picked for an official one), whether an edit is created at all, and the upload choice. A dialog
/// opened with an edit name adds to that edit, and its name cannot be changed.
/// </summary>
public abstract partial class CreateIngestionDialogViewModelBase : DialogValidationViewModel
{
    protected CreateIngestionDialogViewModelBase(string editName, InfrastructureBroker infrastructureBroker, AppBroker appBroker,
        IScopeAccessProvider scopeAccessProvider)
        : base(infrastructureBroker, appBroker)
    {
        ScopeAccessProvider = scopeAccessProvider ?? throw new ArgumentNullException(nameof(scopeAccessProvider));
        Logger = Log.ForContext(GetType());
        CanEditNameConfig = string.IsNullOrEmpty(editName);
        EditName = editName ?? string.Empty;
        IsModal = true;
        this.WhenAnyValue(x => x.IsCreateEditEnabled)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(CanEditName)))
            .DisposeWith(Disposables);
        ShowAddGameOptionsCommand = ReactiveCommand.CreateFromTask(ShowAddGameOptions).DisposeWith(Disposables);
        ToggleUploadCommand = ReactiveCommand.Create(() => { DoUploadToCloud = !DoUploadToCloud; }).DisposeWith(Disposables);
    }

    protected IScopeAccessProvider ScopeAccessProvider { get; }

    protected ILogger Logger { get; }

    /// <summary>
    /// False when the dialog adds to an existing edit: the name is that edit's.
    /// </summary>
    public bool CanEditNameConfig { get; }

    /// <summary>
    /// The name is typed only for a new edit that the dialog will create.
    /// </summary>
    public bool CanEditName => CanEditNameConfig && IsCreateEditEnabled;

    [Reactive]
    public partial string EditName { get; set; }

    [Reactive]
    public partial bool IsCreateEditEnabled { get; set; }

    [Reactive]
    public partial GameType Type { get; set; }

    [Reactive]
    public partial SportEventRef? AssignedGame { get; set; }

    [Reactive]
    public partial bool DoUploadToCloud { get; set; }

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ToggleUploadCommand { get; }

    [Reactive]
    public partial bool IsPreviewMuted { get; set; }

    public IReadOnlyList<GameType> EventTypes { get; } = [GameType.Practice, GameType.Exhibition, GameType.Official];

    public GameType SelectedEventType
    {
        get => Type;
        set
        {
            Type = value;
            this.RaisePropertyChanged();
        }
    }

    public SportEventRef? SelectedGame => AssignedGame;

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ShowAddGameOptionsCommand { get; }

    /// <summary>
    /// Only the official event type takes a game: the game chooser assigns it.
    /// </summary>
    private async Task ShowAddGameOptions()
    {
        var picker = (IGamePickerProvider)InfrastructureBroker.Container.GetService(typeof(IGamePickerProvider));
        var game = await picker.PickGame();
        if (game != null)
        {
            AssignedGame = new SportEventRef { Id = game.Id, Iid = game.Iid, Type = nameof(LanvaLix.Sport.Game), Sport = game.Sport };
            this.RaisePropertyChanged(nameof(SelectedGame));
        }
    }
}
