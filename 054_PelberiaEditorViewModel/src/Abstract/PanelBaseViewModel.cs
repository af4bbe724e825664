using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;

namespace Pelberia.Editor.ViewModel.Abstract;

/// <summary>
/// Base of every docked panel: its place, header and identity, activation, renaming and the close
/// sequence (OnClosingAsync may veto; a closed panel leaves its group and is disposed).
/// </summary>
public abstract class PanelBaseViewModel : ReactiveViewModel
{
    private PanelPlacement _placement;
    private bool _isHeaderBarVisible = true;
    private bool _isSelected;
    private bool _isAlert;
    private bool _isActivePanel;
    private bool _isDocked = true;
    private bool _isPlaybackPanel;
    private bool _isClosing;
    private Serilog.ILogger? _logger;

    protected PanelBaseViewModel(PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker)
    {
        _placement = placement;
        AppBroker = appBroker;
        InfrastructureBroker = infrastructureBroker;
        Header = new HeaderViewModel();
        CloseCommand = new AsyncCommand(CloseAsync);
        CloseByUserCommand = new AsyncCommand(CloseAsync);
        TitleChangedCommand = ReactiveCommand.CreateFromTask<string>(DoTitleChangedAsync);

        // A panel is the playback panel while the active panel manager names it as the panel
        // whose content the player shows.
        if (appBroker?.ActivePanelManager is { } activePanelManager)
        {
            activePanelManager.ActivePlaybackPanelChanged += OnActivePlaybackPanelChanged;
            Disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
                activePanelManager.ActivePlaybackPanelChanged -= OnActivePlaybackPanelChanged));
            // Another panel made active at this placement leaves this one inactive (one active panel per placement).
            activePanelManager.ActivePanelChanged += OnActivePanelChanged;
            Disposables.Add(System.Reactive.Disposables.Disposable.Create(() =>
                activePanelManager.ActivePanelChanged -= OnActivePanelChanged));
        }
    }

    private void OnActivePanelChanged(object? sender, PanelPlacementChangedEventArgs args) => Dispatcher?.BeginInvoke(() =>
    {
        if (IsActivePanel && args.Placement == Placement && args.PanelDescriptor?.Id != GetDescriptor()?.Id)
            Deactivate();
    });

    protected AppBroker AppBroker { get; }

    protected InfrastructureBroker InfrastructureBroker { get; }

    protected IEventManager EventManager => InfrastructureBroker.EventManager;

    protected Serilog.ILogger Logger => _logger ??= Serilog.Log.ForContext(GetType());

    protected Pelberia.Editor.Services.Interfaces.IDispatcher Dispatcher => AppBroker.Dispatcher;

    protected ActivePanelManager PanelManager => AppBroker.ActivePanelManager;

    protected Pelberia.Editor.ViewModel.Interfaces.IDialogService DialogService => InfrastructureBroker.DialogService;

    public Guid PanelId { get; } = Guid.NewGuid();

    public virtual HeaderViewModel Header { get; }

    public PanelPlacement Placement
    {
        get => _placement;
        set => this.RaiseAndSetIfChanged(ref _placement, value);
    }

    public virtual bool IsHeaderBarVisible
    {
        get => _isHeaderBarVisible;
        set => this.RaiseAndSetIfChanged(ref _isHeaderBarVisible, value);
    }

    /// <summary>True while the pane draws the user's attention (its tab flashes or stays marked).</summary>
    public bool IsAlert
    {
        get => _isAlert;
        set => this.RaiseAndSetIfChanged(ref _isAlert, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => this.RaiseAndSetIfChanged(ref _isSelected, value);
    }

    public bool IsActivePanel
    {
        get => _isActivePanel;
        protected set => this.RaiseAndSetIfChanged(ref _isActivePanel, value);
    }

    public bool IsDocked
    {
        get => _isDocked;
        private set => this.RaiseAndSetIfChanged(ref _isDocked, value);
    }

    /// <summary>A panel hidden in the tab strip still docks, but shows no tab.</summary>
    public virtual bool IsHiddenInTabStrip => false;

    /// <summary>True while this panel's content is the one the player shows.</summary>
    public bool IsPlaybackPanel
    {
        get => _isPlaybackPanel;
        private set
        {
            if (_isPlaybackPanel == value)
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _isPlaybackPanel, value);
            OnPlaybackPanelChanged(value);
        }
    }

    /// <summary>The group that shows this panel; set by the group when it adds or removes it.</summary>
    public PanelGroupViewModel? ParentGroup { get; set; }

    /// <summary>True once a close went through (no veto).</summary>
    public bool ShouldClose { get; private set; }

    /// <summary>Raised once a close went through (no veto), before the panel is disposed.</summary>
    public event EventHandler<bool>? Closed;

    public virtual bool CanUserClose => true;

    public virtual bool ShouldStopPlaybackOnDeactivated => false;

    public virtual string? EditId => null;

    public virtual PlaylistType PlaylistType => new PlaylistType();

    public virtual string? IconResourceName => Header.IconResourceName;

    public virtual string? IconToolTip => null;

    public virtual IEnumerable<ContextMenuItemViewModel> ContextMenuItems => [];

    public IAsyncCommand CloseCommand { get; }

    public IAsyncCommand CloseByUserCommand { get; }

    public virtual ReactiveCommand<string, Unit> TitleChangedCommand { get; }

    public virtual PanelDescriptor GetDescriptor()
    {
        return new PanelDescriptor(Placement)
        {
            Id = PanelId.GetHashCode(),
            PlaylistType = PlaylistType
        };
    }

    public virtual void Activate()
    {
        IsActivePanel = true;
    }

    public virtual void Deactivate()
    {
        IsActivePanel = false;
    }

    public virtual void SetDocked(bool isDocked)
    {
        IsDocked = isDocked;
    }

    protected void RaiseActivePanelChangedEvent(bool hasSelection)
    {
        EventManager.GetEvent<ActivePanelChangedEvent>().Publish(new PanelChangedEventArgs(GetDescriptor())
        {
            HasSelection = hasSelection
        });
    }

    /// <summary>Shows the message in the app's status bar.</summary>
    protected void SendStatusUpdate(string infoMsg, string? detailedMsg = null)
    {
        EventManager.Raise<StatusInfoEvent, StatusInfoEventArgs>(new StatusInfoEventArgs
        {
            InfoMessage = infoMsg,
            DetailedMessage = detailedMsg
        });
    }

    protected virtual void OnPlaybackPanelChanged(bool isPlaybackPanel)
    {
    }

    private void OnActivePlaybackPanelChanged(object? sender, EventArgs e)
    {
        IsPlaybackPanel = AppBroker.ActivePanelManager.ActivePlaybackPanel?.EditPlacementEquals(GetDescriptor()) == true;
    }

    protected virtual void OnPaneStateChanged(PanelState ps)
    {
    }

    protected virtual Task DoTitleChangedAsync(string title)
    {
        Header.Title = title;
        return Task.CompletedTask;
    }

    /// <summary>Returns false to keep the panel open, and while a close of this panel is already under way.</summary>
    protected virtual Task<bool> OnClosingAsync()
    {
        var isFirstClose = !_isClosing;
        _isClosing = true;
        return Task.FromResult(isFirstClose);
    }

    private async Task CloseAsync()
    {
        var wasClosing = _isClosing;
        if (!await OnClosingAsync())
        {
            // A close kept open (a question cancelled) leaves the panel closable again.
            _isClosing = wasClosing;
            return;
        }

        ShouldClose = true;
        ParentGroup?.RemovePanel(this);
        Closed?.Invoke(this, true);
        Dispose();
    }
}
