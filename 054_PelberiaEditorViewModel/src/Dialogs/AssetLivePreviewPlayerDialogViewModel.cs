/*
 * Opens an asset's HLS stream in a live-preview player with autoplay, audio and high video
 * quality. When asked to, it also keeps playback near the live edge. All MediaOpened and
 * DurationChanged handlers are attached before Open, so they are in place for the events that
 * opening raises.
 */
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.Model;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Tools;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class AssetLivePreviewPlayerDialogViewModel : LivePreviewPlayerDialogViewModel
{
    private readonly string _assetId;
    private readonly bool _seekToEnd;

    public override WindowPersistenceMode PersistenceMode { get; } = WindowPersistenceMode.PositionAndSizeAndScale;

    public AssetLivePreviewPlayerDialogViewModel(string assetId, bool seekToEnd, InfrastructureBroker infrastructureBroker, AppBroker appBroker, ContextBroker contextBroker, LayoutOptionsViewModel layoutOptions) : base(infrastructureBroker, appBroker, contextBroker, layoutOptions)
    {
        _assetId = assetId;
        _seekToEnd = seekToEnd;
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        // With _seekToEnd set, playback jumps to Duration minus JumpToLiveVideoBeforeEnd once
        // media opens, and OnDurationChanged keeps pulling it back there as the live duration
        // grows.
        if (_seekToEnd)
        {
            Player.MediaOpened += () =>
            {
                var position = Player.Duration - global::Pelberia.Editor.Model.Constants.Playback.JumpToLiveVideoBeforeEnd;
                Player.SeekTo(position);
            };
                
            Player.DurationChanged += OnDurationChanged;
        }

        // Volume can only be applied once media has opened, so it is set in a handler rather than
        // before Open.
        Player.MediaOpened += () =>
        {
            Player.SetVolume(Volume);
        };

        Player?.Open(new HlsPlaylistItem
                     {
                         AssetId = _assetId,
                         AutoPlay = true,
                         StartWithLivePreview = true,
                         LoadAudio = true,
                         VideoQuality = EditorVideoQuality.High
                     }, CancellationToken.None);

        // Seeks only when the position has drifted from the target by more than the offset itself.
        // For example, with offset 5 and Duration 100 the target is 95: at position 92 the gap is
        // 3 and nothing happens, while at position 80 the gap is 15 and it seeks to 95.
        void OnDurationChanged()
        {
            var position = Player.Duration - global::Pelberia.Editor.Model.Constants.Playback.JumpToLiveVideoBeforeEnd;
            if (Math.Abs(position - Player.Position) > global::Pelberia.Editor.Model.Constants.Playback.JumpToLiveVideoBeforeEnd)
            {
                Player.SeekTo(position);
            }
        }
    }
}
