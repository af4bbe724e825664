/*
 * Holds the view state for one angle player inside a multi-angle player: its angle list and
 * selection, prerolls, video asset types, display flags and localized labels. Reactive
 * subscriptions set up in the constructor derive ShowAngles and NumberOfAngles from Angles and
 * push the preroll and asset type choices into the wrapped player. The parent feeds in new lists
 * through the internal Update methods. A private flag decides whether a change to SelectedAngle is
 * reported on AngleChanged, so only user-driven selections are announced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Localization;
using Avalonia;
using System.Reactive.Disposables;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class AnglePlayerState : ReactiveObject
    {

        private readonly IVideoLocalizationService _localizationService;

        public AnglePlayerState(MultiAnglesVideoPlayerBase parentPlayer, IVideoPlayer player, object playerControl, int playerId, IVideoLocalizationService localizationService)
        {
            ParentPlayer = parentPlayer;
            Player = player;
            PlayerControl = playerControl;
            var angleSubject = new Subject<string>();
            AngleChanged = angleSubject;
            PlayerId = playerId;
            _localizationService = localizationService;

            if (playerControl is Control c) 
            {
                // Clears any cursor set on the hosted control and on every control in its visual
                // tree.
                foreach (var control in c.GetSelfAndVisualDescendants().OfType<Control>())
                {
                    control.Cursor = null;
                }
            }
            

            UpdateLocalization();

            // WhenAnyValue also fires once at subscription with the initial empty array, so
            // ShowAngles starts false and NumberOfAngles starts null.
            this
                .WhenAnyValue(x => x.Angles)
                .Subscribe(x => {
                    ShowAngles = x.Count() > 1;
                    UpdateNumberOfAngles(x.ToArray());
                });

            // While _notifyAngleChanges is false (during UpdateAngles) a new selection neither
            // emits on AngleChanged nor raises Angle, so programmatic refreshes are not reported
            // back as user choices.
            this.WhenAnyValue(x => x.SelectedAngle)
                .Where(_ => _notifyAngleChanges)
                .Subscribe(_ => {
                    angleSubject.OnNext(SelectedAngle!);
                    this.RaisePropertyChanged(nameof(Angle));
                });

            // Not gated, because AsLoggedText has to follow every selection, including ones set by
            // UpdateAngles.
            this.WhenAnyValue(x => x.SelectedAngle)
                .Subscribe(_ => this.RaisePropertyChanged(nameof(AsLoggedText)));


            this.WhenAnyValue(x => x.SelectedPreroll)
                .Subscribe(x => player.SelectedPreroll = x);

            this.WhenAnyValue(x => x.SelectedVideoAssetType)
                .Subscribe(x => player.SelectedVideoAssetType = x);

            // Player-side preroll changes flow back only in side-by-side mode.
            // RaiseAndSetIfChanged ignores an equal value, so the round trip with the subscription
            // above settles after one pass.
            player.WhenAnyValue(x => x.SelectedPreroll)
                .Where(x => ParentPlayer.IsSideBySideMode)
                .Subscribe(x => SelectedPreroll = x);
        }

        public IObservable<string> AngleChanged { get; }
        public object PlayerControl { get; }
        public MultiAnglesVideoPlayerBase ParentPlayer { get; }
        public IVideoPlayer Player { get; }
        public int PlayerId { get; }
        public bool IsSideBySideMode => ParentPlayer.IsSideBySideMode;
        public string AsLoggedText => MultiAnglesVideoPlayerBase.GetDisplayAngleName(Angle);
        public string? Angle => _selectedAngle;
        /// <summary>
        /// True when more than one angle remains after removing AsLoggedAngleName, for example
        /// three angles where one is the as-logged angle.
        /// </summary>
        public bool IsCurrentAnglesMultiAngle => Angles.Except(new[] { MultiAnglesVideoPlayerBase.AsLoggedAngleName }).Count() > 1;
        private string[] _angles = Array.Empty<string>();
        public bool ShouldDisplayEventInfo { get => _shouldDisplayEventInfo; set => this.RaiseAndSetIfChanged(ref _shouldDisplayEventInfo, value); }
        private bool _shouldDisplayEventInfo = true;
        public bool IsInPopoutWindow { get => _isInPopoutWindow; set => this.RaiseAndSetIfChanged(ref _isInPopoutWindow, value); }
        private bool _isInPopoutWindow = false;
        public bool IsFullScreen { get => _isFullScreen; set => this.RaiseAndSetIfChanged(ref _isFullScreen, value); }
        private bool _isFullScreen = false;
        public string[] Angles { get => _angles; set => this.RaiseAndSetIfChanged(ref _angles, value); }
        public string? SelectedAngle { get => _selectedAngle; set => this.RaiseAndSetIfChanged(ref _selectedAngle, value); }
        private bool _notifyAngleChanges = false;
        private string? _selectedAngle;
        public bool ShowAngles { get => _showAngles; set => this.RaiseAndSetIfChanged(ref _showAngles, value); }
        private bool _showAngles = false;
        public bool IsPlayerContainerVisible { get => _isPlayerContainerVisible; set => this.RaiseAndSetIfChanged(ref _isPlayerContainerVisible, value); }
        private bool _isPlayerContainerVisible;
        public bool IsActive { get => _isActive; set => this.RaiseAndSetIfChanged(ref _isActive, value); }
        private bool _isActive;
        public IEnumerable<string>? Prerolls { get => _prerolls; private set => this.RaiseAndSetIfChanged(ref _prerolls, value); }
        private IEnumerable<string>? _prerolls;
        public string? SelectedPreroll { get => _selectedPreroll; set => this.RaiseAndSetIfChanged(ref _selectedPreroll, value); }
        private string? _selectedPreroll;
        public IEnumerable<string>? VideoAssetTypes { get => _videoAssets; set => this.RaiseAndSetIfChanged(ref _videoAssets, value); }
        private IEnumerable<string>? _videoAssets;
        public string? SelectedVideoAssetType { get => _selectedVideoAssetType; set => this.RaiseAndSetIfChanged(ref _selectedVideoAssetType, value); }
        private string? _selectedVideoAssetType;
        public int? NumberOfAngles { get => _numberOfAngles; private set => this.RaiseAndSetIfChanged(ref _numberOfAngles, value); }
        private int? _numberOfAngles = null;
        public bool IsSyncPointVisible { get => _isSyncPointVisible; set => this.RaiseAndSetIfChanged(ref _isSyncPointVisible, value); }
        private bool _isSyncPointVisible;
        public double SyncSetPoint { get => _syncSetPoint; set => this.RaiseAndSetIfChanged(ref _syncSetPoint, value); }
        private double _syncSetPoint;
        internal object? PopupWindow;

        public string EventInfo => _localizationService.LocalizeEventInfo(Player.SelectedAsset);

        public string SyncText => _localizationService.Sync;

        public string SetText => _localizationService.Set;

        public string GoToText => _localizationService.GoTo;

        public void UpdateLocalization()
        {
            this.RaisePropertyChanged(nameof(SyncText));
            this.RaisePropertyChanged(nameof(SetText));
            this.RaisePropertyChanged(nameof(GoToText));
        }

        /// <summary>
        /// Null or empty gives null and a single angle gives 1. With two or more, AsLoggedAngleName
        /// is left out of the count, so three angles including it give 2.
        /// </summary>
        public void UpdateNumberOfAngles(string[]? angles)
        {
            if ((angles?.Count() ?? 0) == 0)
            {
                NumberOfAngles = null;
            }
            else if (angles?.Count() < 2)
            {
                NumberOfAngles = 1;
            }
            else
            {
                NumberOfAngles = angles?.Count(a => a != MultiAnglesVideoPlayerBase.AsLoggedAngleName) ?? 0;
            }
        }

        internal void UpdateAngles(string[] angles, string? selected)
        {
            // Suppresses change notification while the selection is rewritten to match the new
            // list.
            _notifyAngleChanges = false;
            // Angles is replaced only when the contents differ, so an identical list does not
            // re-run the Angles subscription.
            if (!Angles.SequenceEqual(angles))
            {
                Angles = angles;
            }
            SelectedAngle = Angles.FirstOrFirstOrDefault(a => a == selected);
            // Re-enabled afterwards so later selections, such as those from SelectAngle, are
            // reported again.
            _notifyAngleChanges = true;
        }
        internal void SelectAngle(string? selected)
        {
            // Blank input or an empty list leaves the current selection untouched.
            if (string.IsNullOrWhiteSpace(selected) || Angles == null || Angles.IsEmpty())
                return;
            _notifyAngleChanges = true;
            SelectedAngle = Angles.FirstOrFirstOrDefault(a => a == selected);
        }

        internal void UpdatePrerolls(IEnumerable<string> prerolls, string? selected)
        {
            if (Prerolls?.SequenceEqual(prerolls) != true)
            {
                Prerolls = prerolls;
            }
            // Writes the backing field directly and then raises the change itself, so the
            // notification fires on every call. The WhenAnyValue subscription still passes the
            // value on to the player.
            _selectedPreroll = Prerolls.FirstOrFirstOrDefault(a => a == selected);
            this.RaisePropertyChanged(nameof(SelectedPreroll));
        }
        internal void UpdateVideoAssetTypes(IEnumerable<string> assetTypes, string? selected)
        {
            if (VideoAssetTypes?.SequenceEqual(assetTypes) != true)
            {
                VideoAssetTypes = assetTypes;
            }
            // Same pattern as UpdatePrerolls: the notification always fires, and the constructor
            // subscription pushes the value to the player.
            _selectedVideoAssetType = VideoAssetTypes.FirstOrFirstOrDefault(a => a == selected);
            this.RaisePropertyChanged(nameof(SelectedVideoAssetType));
        }
    }
}
