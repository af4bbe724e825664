/*
 * Holds the condense playback (auto-trim) state for the bound playback content and exposes it as
 * observable properties: whether it is set and its start-late value. Enable and SetStartLate go
 * through the content-independent handler, which checks account scope and stores the session flag
 * and the start-late value. Disable writes the session flag directly. After each change, and
 * whenever Content is assigned, Update re-reads the session state and the edit provider so that
 * IsSet, StartLate and IsActive match the stored values.
 */
using ReactiveUI;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services;

namespace Pelberia.Editor.ViewModel;

public class CondensePlaybackHandler : ReactiveUI.ReactiveObject, ICondensePlaybackHandler
{
    private readonly IEditProvider _editProvider;
    private readonly ICondensePlaybackSessionState _sessionState;
    private readonly ICondensePlaybackHandlerNoContent _handler;
    private IPlaybackContent? _content;
    private bool _isEnabled;
    private int _startLate;

    public IPlaybackContent? Content
    {
        get => _content;
        set
        {
            this.RaiseAndSetIfChanged(ref _content, value);
            Update();
        }
    }

    public bool IsSet
    {
        get => _isEnabled;
        private set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public int StartLate
    {
        get => _startLate;
        private set => this.RaiseAndSetIfChanged(ref _startLate, value);
    }

    private IEditComponent? EditContent => _content as IEditComponent;

    private string? EditId => EditContent?.EditId;

    /// <summary>
    /// Active only when set and the content has no trims of its own. It has no backing field, so
    /// Update raises its change notice by hand.
    /// </summary>
    public bool IsActive => IsSet && _content != null && !_content.HasTrims();

    public CondensePlaybackHandler(
        IEditProvider editProvider,
        ICondensePlaybackSessionState sessionState,
        ICondensePlaybackHandlerNoContent handler)
    {
        _editProvider = editProvider ?? throw new ArgumentNullException(nameof(editProvider));
        _sessionState = sessionState ?? throw new ArgumentNullException(nameof(sessionState));
        _handler = handler ?? throw new ArgumentNullException(nameof(handler));
    }

    public TimeSpan GetMarkerPosition(bool relativeToStartTime)
    {
        if (_content == null || !_content.CanStartLate || !IsSet)
        {
            return TimeSpan.Zero;
        }

        // StartLate milliseconds are passed in as a TimeSpan. The content returns the marker
        // position through the out parameter, relative to the start time if requested.
        _content.GetCondensePlaybackPositions(TimeSpan.FromMilliseconds(StartLate), out var startLateStart, relativeToStartTime);
        return TimeSpan.FromMilliseconds(startLateStart.TotalMilliseconds);
    }

    public void SetStartLate(int startLate)
    {
        // EditId is taken as non-null here. Update runs only when the handler accepts the change,
        // and the handler refuses it without the scope.
        if (_handler.Set(EditId!, startLate))
        {
            Update();
        }
    }

    public void Enable()
    {
        if (_handler.Set(EditId!))
        {
            Update();
        }
    }

    public void Disable()
    {
        if (EditId != null)
        {
            _sessionState.SetAutoTrimEnabled(EditId, false);
        }

        Update();
    }

    public void Update()
    {
        // Block the toggle entirely for users without the feature scope.
        if (!_handler.CanSetCondensePlayback())
        {
            IsSet = false;
            StartLate = 0;
            this.RaisePropertyChanged(nameof(IsActive));
            return;
        }

        var editId = EditId;
        var isSet = _content != null && _content.CanStartLate && _sessionState.IsAutoTrimEnabled(editId);
        // A set edit with no saved start-late falls back to the default of six hours, which is
        // 21,600,000 milliseconds. An edit that is not set reports 0.
        StartLate = isSet
            ? _editProvider.GetCondenseStartLate(editId) ?? CondensePlaybackHandlerNoContent.Defaults.StartLateMilliseconds
            : 0;
        IsSet = isSet;
        this.RaisePropertyChanged(nameof(IsActive));
    }
}
