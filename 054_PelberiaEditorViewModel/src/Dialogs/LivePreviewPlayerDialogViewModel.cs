using System;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using ReactiveUI;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using Pelberia.Editor.Model;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Base for live preview windows; restores volume and mute level from user options and saves them
/// again whenever Volume changes.
/// </summary>
public abstract class LivePreviewPlayerDialogViewModel : WindowViewModel
{
  private readonly IDisposable _volumeSubscription;
  public override string Title => "Live Window";
  protected bool _isLivePreviewEnabled;
  /// <summary>
  /// Event emitted when the dialog is closed.
  /// </summary>
  public event Action Closed;
  private double _volume = 1;
  private double _muteVolume;
  private IVideoPlayerControl _player;

  public LivePreviewPlayerDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, ContextBroker contextBroker, LayoutOptionsViewModel layoutOptions) : base(infrastructureBroker, appBroker)
  {
    var configuration = contextBroker.UserConfigurationService;
    IsLivePreviewEnabled = true;
    MuteVolume = configuration.Options.Current.LivePreviewPlayerOptions.MuteVolume;
    Volume = configuration.Options.Current.LivePreviewPlayerOptions.Volume;

    // WhenAnyValue emits the current Volume at once, so this also runs during construction, before
    // any Player is set, and writes the loaded values straight back to options.
    _volumeSubscription = this.WhenAnyValue(vm => vm.Volume)
      .Subscribe(vol =>
      {
        Player?.SetVolume(vol);
        configuration.Options.Current.Update((LivePreviewPlayerOptions x) =>
        {
          x.Volume = vol;
          // MuteVolume is saved only as a side effect of a Volume change; changing MuteVolume
          // alone does not persist it.
          x.MuteVolume = MuteVolume;
        });
        configuration.SaveLivePreviewPlayerOptions();
      });

    layoutOptions
      .MapIsPinnedTo(this, x => x.IsLivePreviewPinned)
      .DisposeWith(Disposables);

  }

  public IVideoPlayerControl Player
  {
    get => _player;
    set
    {
      _player = value;
      // Every assigned player has its rendered video height capped at 576; assigning null throws
      // here.
      _player.MaxVideoRenderedHeight = 576;
    }
  }

  public virtual bool IsLivePreviewEnabled
  {
    get => _isLivePreviewEnabled;
    set => this.RaiseAndSetIfChanged(ref _isLivePreviewEnabled, value);
  }

  public double Volume
  {
    get => _volume;
    set
    {
      if (!_volume.NearEquals(value))
      {
        _volume = value; // When Volume changes Mute state changes!
        // IsMuted is derived from Volume, so both notifications must be raised together.
        // NearEquals skips tiny changes, which also avoids a save for each of them.
        this.RaisePropertyChanged(nameof(Volume), nameof(IsMuted));
      }
    }
  }
  public double MuteVolume
  {
    get => _muteVolume;
    set => this.RaiseAndSetIfChanged(ref _muteVolume, value);
  }
  /// <summary>
  /// Anything below 0.05 counts as muted, for example 0.04 is muted and 0.05 is not.
  /// </summary>
  public bool IsMuted => Math.Abs(Volume) < 0.05;

  public override void OnLoaded()
  {
  }

  public async Task Teardown()
  {
    // The subscription is disposed first so that closing the player cannot trigger another options
    // save.
    _volumeSubscription.Dispose();
    var t = Player?.Close() ?? Task.CompletedTask;
    await t;
    await Close();
  }

  public override Task<bool> GetClosingTask()
  {
    // Close is only called on a player that has reached a defined state; it is not awaited, so
    // closing does not wait for playback to stop.
    if (Player is { CurrentState: not MediaState.Undefined })
    {
      Player.Close();
    }
    Closed?.Invoke();
    return Task.FromResult(true);
  }

}
