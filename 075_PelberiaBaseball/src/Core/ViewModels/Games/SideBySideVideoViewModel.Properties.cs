/*
 * Holds the bindable state of a two-sided video comparison screen. Per-side playlists, selected
 * videos, selected indexes and playlist names sit in two-element arrays, where slot 0 is the left
 * side and slot 1 is the right. Several setters pass their change on to the ISideBySideVideoPlayer
 * (screen mode, playlist view mode) so the view model and the player stay in step. The left and
 * right adjust flags exclude each other, and they decide which child player the zoom availability
 * checks and the zoom percentage read from. Static helpers build localized compare-mode entries,
 * and the side-by-side compare setup runs with playlist telemetry suppressed, then resyncs the
 * telemetry context once.
 */
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources;
using Pelberia.Baseball.Video;
using Pelberia.Common;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games
{
    public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase, IRootViewModel, IRoutableViewModel, IReactiveObject, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, Splat.IEnableLogger
    {
        /// <summary>
        /// Lower bound of the opacity range. With the maximum of 1.0 and a tick of 0.01, a slider
        /// over this range has 100 steps.
        /// </summary>
        public static double VideoOpacityMin => 0.0;

        public static double VideoOpacityMax => 1.0;

        public static double VideoOpacityTickFrequency => 0.01;

        /// <summary>
        /// The left-side accessors read slot 0 of the shared per-side arrays. The matching
        /// right-side accessors read slot 1.
        /// </summary>
        public IReactiveDerivedList<VideoAsset> LeftPlayList => _playlists[0];

        public VideoAsset LeftSelectedVideo => _lastSelectedVideos[0];

        public IReactiveDerivedList<VideoAsset> RightPlayList => _playlists[1];

        public VideoAsset RightSelectedVideo => _lastSelectedVideos[1];

        public string LeftPlaylistName => _playlistNames[0];

        public string RightPlaylistName => _playlistNames[1];

        public object PlayListChanged { get; }

        public IConfigurationProvider ConfigurationProvider { get; }

        /// <summary>
        /// Every link in the chain is null-conditional, so a missing provider, filter, current
        /// value, Item2 or main player filter gives null, and the comparison with true turns that
        /// into false. The result is true only when IsPitcher() itself returns true.
        /// </summary>
        public bool IsPitcher => this._dataFilterStateProvider?.CompleteFilter?.GetCurrentOrDefault()?.Item2?.MainPlayerFilter?.IsPitcher() == true;

        public ISideBySideVideoPlayer VideoPlayer { get; }

        public System.Windows.Input.ICommand ReturnToGameCommand => _returnToGameCommand;

        public System.Windows.Input.ICommand PlaybackCommand => _playbackCommand;

        public System.Windows.Input.ICommand EditCommand => _editCommand;

        public System.Windows.Input.ICommand HideStripCommand => _hideStripCommand;

        public System.Windows.Input.ICommand SendToNetEditorCommand => _sendToNetEditorCommand;

        public System.Windows.Input.ICommand ShowSprayChartCommand => _showSprayChartCommand;

        public System.Windows.Input.ICommand ShowPitchChartCommand => _showPitchChartCommand;

        public System.Windows.Input.ICommand ShowInfoCacheCommand => _showInfoCacheCommand;

        public System.Windows.Input.ICommand ShowPlaybackCommand => _showPlaybackCommand;

        public System.Windows.Input.ICommand ShowBottomPlayListViewModeCommand => _showBottomPlayListViewModeCommand;

        public System.Windows.Input.ICommand EditingPlayListNameCommand => _editingPlayListNameCommand;

        public System.Windows.Input.ICommand SavePlayListNameCommand => _savePlayListNameCommand;

        public System.Windows.Input.ICommand CancelEditPlayListNameCommand => _cancelEditPlayListNameCommand;

        public System.Windows.Input.ICommand SideBySideNextVideoCommand => _sideBySideNextVideoCommand;

        public System.Windows.Input.ICommand SideBySidePreviousVideoCommand => _sideBySidePreviousVideoCommand;

        public System.Windows.Input.ICommand ResetAllOverlayCommand => _resetAllOverlayCommand;

        public System.Windows.Input.ICommand IncreaseVideoZoomCommand => _increaseVideoZoomCommand;

        public System.Windows.Input.ICommand DecreaseVideoZoomCommand => _decreaseVideoZoomCommand;

        public System.Windows.Input.ICommand IncreaseVideoOpacityCommand => _increaseVideoOpacityCommand;

        public System.Windows.Input.ICommand DecreaseVideoOpacityCommand => _decreaseVideoOpacityCommand;

        public System.Windows.Input.ICommand SpaceHotKeyCommand => _spaceHotKeyCommand;

        public System.Windows.Input.ICommand LeftHotKeyCommand => _leftHotKeyCommand;

        public System.Windows.Input.ICommand RightHotKeyCommand => _rightHotKeyCommand;

        public System.Windows.Input.ICommand UpHotKeyCommand => _upHotKeyCommand;

        public System.Windows.Input.ICommand DownHotKeyCommand => _downHotKeyCommand;

        public System.Windows.Input.ICommand SHotKeyCommand => _sHotKeyCommand;

        public System.Windows.Input.ICommand GHotKeyCommand => _gHotKeyCommand;

        public System.Windows.Input.ICommand SetAdjustVideoHotKeyCommand => _setAdjustVideoHotKeyCommand;

        /// <summary>
        /// True when at least one child player can reset its overlay parameters. An empty
        /// VideoPlayers list gives false.
        /// </summary>
        private bool CanExecuteResetAllOverlayCommand => VideoPlayer.VideoPlayers.Any((IChildVideoPlayer a) => a.ResetAllParamsOverlayPlayerCommand.CanExecute(null));

        /// <summary>
        /// While one side is being adjusted, only that side's child player is asked (index 0 for
        /// left, 1 for right). With neither flag set, any child that can zoom in enables the
        /// command. Left is checked first, but the adjust setters keep at most one flag true. Index
        /// 1 is read when right is adjusted, so VideoPlayers needs at least two entries then.
        /// </summary>
        private bool CanExecuteIncreaseZoomOverlayCommand
        {
            get
            {
                if (IsAdjustLeftVideo)
                {
                    return VideoPlayer.VideoPlayers[0].IncreaseVideoZoomCommand.CanExecute(null);
                }

                if (IsAdjustRightVideo)
                {
                    return VideoPlayer.VideoPlayers[1].IncreaseVideoZoomCommand.CanExecute(null);
                }

                return VideoPlayer.VideoPlayers.Any((IChildVideoPlayer a) => a.IncreaseVideoZoomCommand.CanExecute(null));
            }
        }

        /// <summary>
        /// Same selection rule as the increase check, applied to each child's
        /// DecreaseVideoZoomCommand.
        /// </summary>
        private bool CanExecuteDecreaseZoomOverlayCommand
        {
            get
            {
                if (IsAdjustLeftVideo)
                {
                    return VideoPlayer.VideoPlayers[0].DecreaseVideoZoomCommand.CanExecute(null);
                }

                if (IsAdjustRightVideo)
                {
                    return VideoPlayer.VideoPlayers[1].DecreaseVideoZoomCommand.CanExecute(null);
                }

                return VideoPlayer.VideoPlayers.Any((IChildVideoPlayer a) => a.DecreaseVideoZoomCommand.CanExecute(null));
            }
        }

        public string SelectedPrerollLeftPlayer
        {
            get => _selectedPrerollLeftPlayer;
            private set
            {
                this.RaiseAndSetIfChanged(ref _selectedPrerollLeftPlayer, value);
            }
        }

        public string SelectedPrerollRightPlayer
        {
            get => _selectedPrerollRightPlayer;
            private set
            {
                this.RaiseAndSetIfChanged(ref _selectedPrerollRightPlayer, value);
            }
        }

        /// <summary>
        /// The setter hands slot 0 to SetSelectedVideoIndex with false as its third argument. It
        /// then raises the change every time, even when the value is unchanged, so bindings always
        /// reread the stored index.
        /// </summary>
        public int LeftPlayListSelectedIndex
        {
            get => _selectedPlayListVideoIndexes[0];
            set
            {
                SetSelectedVideoIndex(0, value, false);
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Right-side counterpart: writes through slot 1 and always raises the change.
        /// </summary>
        public int RightPlayListSelectedIndex
        {
            get => _selectedPlayListVideoIndexes[1];
            set
            {
                SetSelectedVideoIndex(1, value, false);
                this.RaisePropertyChanged();
            }
        }

        public object SelectedItemLeftPlayList
        {
            get => _selectedItemLeftPlayList;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedItemLeftPlayList, value);
            }
        }

        public object SelectedItemRightPlayList
        {
            get => _selectedItemRightPlayList;
            set
            {
                this.RaiseAndSetIfChanged(ref _selectedItemRightPlayList, value);
            }
        }

        public string LeftPlaylistText
        {
            get => _leftPlaylistText;
            set
            {
                this.RaiseAndSetIfChanged(ref _leftPlaylistText, value);
            }
        }

        public string RightPlaylistText
        {
            get => _rightPlaylistText;
            set
            {
                this.RaiseAndSetIfChanged(ref _rightPlaylistText, value);
            }
        }

        /// <summary>
        /// Reads and writes whichever slot _selectedPlayerIndex points at. A value of -1 is not
        /// stored, so the slot keeps its last index. The change is still raised, so a binding that
        /// pushed -1 rereads the kept index.
        /// </summary>
        public int SelectedVideoIndex
        {
            get => _selectedPlayListVideoIndexes[_selectedPlayerIndex];
            set
            {
                if (value != -1)
                {
                    _selectedPlayListVideoIndexes[_selectedPlayerIndex] = value;
                }
                this.RaisePropertyChanged();
            }
        }

        public string SendToEditorStatus
        {
            get => _sendToEditorStatus;
            private set
            {
                this.RaiseAndSetIfChanged(ref _sendToEditorStatus, value);
            }
        }

        /// <summary>
        /// The explicit inequality check keeps VideoPlayer.VideoScreenMode from being reassigned
        /// when the layout has not changed. RaiseAndSetIfChanged only guards its own field and
        /// notification, not the line after it.
        /// </summary>
        public PlayersLayout ScreenModeSelected
        {
            get => _screenModeSelected;
            set
            {
                if (_screenModeSelected != value)
                {
                    this.RaiseAndSetIfChanged(ref _screenModeSelected, value);
                    VideoPlayer.VideoScreenMode = _screenModeSelected;
                }
            }
        }

        /// <summary>
        /// Unlike ScreenModeSelected, this forwards the value to the player on every set, including
        /// when it is unchanged.
        /// </summary>
        public bool IsBottomShowPlayListViewMode
        {
            get => _isBottomShowPlayListViewMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _isBottomShowPlayListViewMode, value);
                VideoPlayer.IsBottomShowPlayListViewMode = value;
            }
        }

        public bool IsLeftInRenameMode
        {
            get => _isLeftInRenameMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _isLeftInRenameMode, value);
            }
        }

        public bool IsRightInRenameMode
        {
            get => _isRightInRenameMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _isRightInRenameMode, value);
            }
        }

        /// <summary>
        /// Returns false whenever the configuration is not baseball, whatever the stored flag
        /// holds. The private setter still stores and raises the value in that case.
        /// </summary>
        public bool ShowPickoffSwitchLeft
        {
            get
            {
                if (!ConfigurationProvider.IsBaseball)
                {
                    return false;
                }

                return _showPickoffSwitchLeft;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _showPickoffSwitchLeft, value);
            }
        }

        /// <summary>
        /// Right-side counterpart: hidden outside baseball configurations, otherwise the stored
        /// flag.
        /// </summary>
        public bool ShowPickoffSwitchRight
        {
            get
            {
                if (!ConfigurationProvider.IsBaseball)
                {
                    return false;
                }

                return _showPickoffSwitchRight;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref _showPickoffSwitchRight, value);
            }
        }

        public bool IsAtBatVideoLeftMode
        {
            get => _isAtBatVideoLeftMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _isAtBatVideoLeftMode, value);
            }
        }

        public bool IsAtBatVideoRightMode
        {
            get => _isAtBatVideoRightMode;
            set
            {
                this.RaiseAndSetIfChanged(ref _isAtBatVideoRightMode, value);
            }
        }

        /// <summary>
        /// Setting true first clears the right flag. That nested setter skips its own clearing step
        /// because it receives false, so the two never recurse. Trace for true: right is stored
        /// false and the zoom is read from player 1, then left is stored true and the zoom is read
        /// from player 0. Setting false still reloads the zoom from player 0.
        /// </summary>
        public bool IsAdjustLeftVideo
        {
            get => _isAdjustLeftVideo;
            set
            {
                if (value)
                {
                    IsAdjustRightVideo = false;
                }

                this.RaiseAndSetIfChanged(ref _isAdjustLeftVideo, value);

                // The CanExecute properties are computed from the adjust flags. Raising their
                // names lets anything bound to them re-evaluate after the flag changes.
                this.RaisePropertiesChanged(nameof(CanExecuteIncreaseZoomOverlayCommand));
                this.RaisePropertiesChanged(nameof(CanExecuteDecreaseZoomOverlayCommand));

                VideoZoomPercentage = VideoPlayer.VideoPlayers[0].ZoomOverlayVideo;
            }
        }

        /// <summary>
        /// Mirror of IsAdjustLeftVideo. Setting true clears left first, and the zoom percentage is
        /// always refreshed from player 1 last.
        /// </summary>
        public bool IsAdjustRightVideo
        {
            get => _isAdjustRightVideo;
            set
            {
                if (value)
                {
                    IsAdjustLeftVideo = false;
                }

                this.RaiseAndSetIfChanged(ref _isAdjustRightVideo, value);

                this.RaisePropertiesChanged(nameof(CanExecuteIncreaseZoomOverlayCommand));
                this.RaisePropertiesChanged(nameof(CanExecuteDecreaseZoomOverlayCommand));

                VideoZoomPercentage = VideoPlayer.VideoPlayers[1].ZoomOverlayVideo;
            }
        }

        /// <summary>
        /// Holds the zoom value shown for the adjusted side. The adjust setters overwrite it from
        /// the chosen child player's ZoomOverlayVideo.
        /// </summary>
        public double VideoZoomPercentage
        {
            get => _videoZoomPercentage;
            set => this.RaiseAndSetIfChanged(ref _videoZoomPercentage, value);
        }

        public bool DataPanelVideo
        {
            get => _dataPanelVideo;
            set
            {
                this.RaiseAndSetIfChanged(ref _dataPanelVideo, value);
            }
        }

        public bool IsFromSingleGameLeft
        {
            get => _isFromSingleGameLeft;
            set
            {
                this.RaiseAndSetIfChanged(ref _isFromSingleGameLeft, value);
            }
        }

        public bool IsFromSingleGameRight
        {
            get => _isFromSingleGameRight;
            set
            {
                this.RaiseAndSetIfChanged(ref _isFromSingleGameRight, value);
            }
        }

        public bool ShowPickoffLeft
        {
            get => _showPickoffLeft;
            private set
            {
                this.RaiseAndSetIfChanged(ref _showPickoffLeft, value);
            }
        }

        public bool ShowPickoffRight
        {
            get => _showPickoffRight;
            private set
            {
                this.RaiseAndSetIfChanged(ref _showPickoffRight, value);
            }
        }

        /// <summary>
        /// Lists every compare mode a user can choose (not None, not SingleGame), each with its localized name.
        /// </summary>
        public static IEnumerable<NamedModel<VideoCompareMode>> BuildVideoCompareModesLocalize(
            ILocalizationService l)
            => Enum.GetValues(typeof(VideoCompareMode)).Cast<VideoCompareMode>().Where(m => m != VideoCompareMode.None && m != VideoCompareMode.SingleGame)
                .Select(v => VideoCompareModesLocalize(v, l));

        /// <summary>
        /// Falls back to the enum member's own name when no localization service is given, so the
        /// list still has readable labels without localization.
        /// </summary>
        public static NamedModel<VideoCompareMode> VideoCompareModesLocalize(VideoCompareMode videoCompareMode,
            ILocalizationService l) => new NamedModel<VideoCompareMode>(videoCompareMode,
            l != null ? l.Localize(videoCompareMode) : videoCompareMode.ToString());

        /// <summary>
        /// Joins the player type name and four ids into one string and returns its hash. On .NET
        /// Core, string hashing is randomized per process, so this value is only comparable within
        /// a single run.
        /// </summary>
        private static int CalculateMainFilterHash(PlayerFilter mainFilter)
        {
            return (mainFilter.PlayerType.ToString() + mainFilter.LeagueId.Id + mainFilter.SeasonId.Id + mainFilter.TeamId.Id + mainFilter.PlayerId.Id).GetHashCode();
        }

        /// <summary>
        /// playerId 0 targets the left playlist and 1 the right; any other id changes nothing. The
        /// raised names are the index properties, whose getters read _selectedPlayListVideoIndexes,
        /// not the player values set here.
        /// </summary>
        public void SetVideoSelectedPlaylistIndexInVideoPlayer(int playerId, int selectedVideoIndex)
        {
            if (playerId == 0)
            {
                VideoPlayer.SelectedLeftPlaylistIndex = selectedVideoIndex;
                this.RaisePropertyChanged("LeftPlayListSelectedIndex");
            }
            if (playerId == 1)
            {
                VideoPlayer.SelectedRightPlaylistIndex = selectedVideoIndex;
                this.RaisePropertyChanged("RightPlayListSelectedIndex");
            }
        }

        /// <summary>
        /// Leaves rename mode on both sides and resets the edit text from the stored names, which
        /// throws away anything typed into the boxes.
        /// </summary>
        public void CancelEditPlaylistName()
        {
            IsLeftInRenameMode = false;
            IsRightInRenameMode = false;
            LeftPlaylistText = LeftPlaylistName;
            RightPlaylistText = RightPlaylistName;
        }

        /// <summary>
        /// True while either side's playlist name is being edited.
        /// </summary>
        public bool IsInRenameMode() => IsLeftInRenameMode || IsRightInRenameMode;

        /// <summary>
        /// The base class is disposed first, then the player. The null-conditional call tolerates a
        /// player that was never assigned.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            VideoPlayer?.Dispose();
        }

        /// <summary>
        /// The flag is raised before the core compare setup, so playlist changes made during it
        /// skip compare-playlist telemetry. The finally block clears the flag and runs one
        /// SyncCompareVideoTelemetryContext call even if the setup throws, in which case the
        /// exception propagates after the sync.
        /// </summary>
        internal void VideoCompareSideBySide(VideoCompareSideBySideSettings videoCompareSideBySideSettings)
        {
            _suppressComparePlaylistTelemetry = true;
            try
            {
                VideoCompareSideBySideCore(videoCompareSideBySideSettings);
            }
            finally
            {
                _suppressComparePlaylistTelemetry = false;
                SyncCompareVideoTelemetryContext();
            }
        }
    }
}
