/*
 * Shared base for view models of single at-bat events. It holds the navigation provider and tracks
 * a highlight flag that notifies on change. It also builds a command that sends the model,
 * together with the current VideoOptions, to at-bat video navigation.
 */
using System;
using System.Reactive;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public class PitchEventViewModelBase<T> : ViewModelBase<T>, IPitchEventViewModelBase
    where T : IReadOnlyAtBatVideoEvent
{
    private bool _isHighlighted;

    protected PitchEventViewModelBase(
        INavigationStateProvider navigationStateProvider
    )
    {
        // A null provider fails at construction instead of later, when the video command runs.
        NavigationStateProvider = navigationStateProvider
            ?? throw new ArgumentNullException(nameof(navigationStateProvider));

        GoToVideoCommand = ReactiveCommandFactory.Create<string>(GoToVideo);
    }

    protected INavigationStateProvider NavigationStateProvider { get; }
    protected IGameStateProvider GameStateProvider { get; }

    IReadOnlyAtBatVideoEvent IPitchEventViewModelBase.Model => Model;
    public AtBatVideoOptions VideoOptions { get; set; }
    public ReactiveCommand<Unit> GoToVideoCommand { get; }

    public bool IsHighlighted
    {
        get => _isHighlighted;
        // Raises a property-changed notification only when the new value differs from the stored
        // one.
        set => this.RaiseAndSetIfChanged(ref _isHighlighted, value);
    }

    protected virtual void GoToVideo(string str)
    {
        // VideoOptions is read when the command runs, so setting it after construction still
        // changes what is sent.
        NavigationStateProvider.GoToAtBatVideo.Send(Model, VideoOptions);
    }
}
