/*
 * Defines the option and parameter types carried by navigation and video messages, plus a provider
 * that exposes the navigation channels. The provider builds one bus message per channel in its
 * constructor, each named with a fixed "Navigation." prefix. Senders put a payload such as
 * ShowVideoOptions or ShowVideoAssetsOptions on a channel, and listeners act on it. The structs
 * are plain value holders, and copies of them are independent.
 */
using Pelberia.Common;
using System;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Core.Services
{
    public struct AtBatVideoOptions
    {
        public string PlaylistName { get; set; }
        public bool IsDataFilterActive { get; set; }
        public bool DisplayPickOffAttempts { get; set; }
    }

    /// <summary>
    /// A class rather than a struct, so listeners on the same message receive the same instance.
    /// Changes made through its setters are visible to every listener.
    /// </summary>
    public class DataFilterScrollPositionParameters
    {
        public DataFilterScrollPositionParameters(bool isFromView, double? position)
        {
            IsFromView = isFromView;
            Position = position;
        }

        public bool IsFromView { get; set; }
        /// <summary>
        /// Null means no position value is carried.
        /// </summary>
        public double? Position { get; set; }
    }

    public struct OverlayParameters
    {
        public OverlayParametersByPlayer LeftPlayer { get; set; }
        public OverlayParametersByPlayer RightPlayer { get; set; }
    }

    public struct OverlayParametersByPlayer
    {
        public double MoveLeftOrRight { get; set; }
        public double MoveUpOrDown { get; set; }
        public double Zoom { get; set; }
        public double Opacity { get; set; }
        public bool IsAdjustVideo { get; set; }
    }

    public struct ShowVideoAssetsOptions
    {
        public IEnumerable<VideoAsset> VideoAssetsList { get; set; }
        public VideoAsset VideoAssetSelected { get; set; }
        public bool IsAtBatVideoMode { get; set; }
        public bool ShowPickoff { get; set; }
        /// <summary>
        /// Nullable, so a sender can omit overlay settings entirely instead of sending zeroed
        /// values.
        /// </summary>
        public OverlayParameters? OverlayParameters { get; set; }
        public VideoCompareSettingsAtBatSingleGame VideoCompareSettingsAtBatSingleGame { get; set; }
        public bool IsAlreadyInitializedFromSideBySide { get; set; }
        public bool IsAlreadyInitializedFromPlayer { get; set; }
    }

    public struct ShowVideoOptions
    {
        /// <summary>
        /// A parameterless struct constructor runs only when called explicitly with new. The
        /// expressions default(ShowVideoOptions), array elements and uninitialised fields skip it.
        /// Those get the zero value of GameType and PracticeSessionType instead of MultiGame and
        /// Unknown.
        /// </summary>
        public ShowVideoOptions()
        {
            OpenedFromPracticeSessionList = false;
            OpenedFromReports = false;
            PlaylistName = null;
            ShowPickoff = false;
            GameType = GameType.MultiGame;
            PracticeType = PracticeSessionType.Unknown;
            IsPickoffOrBaserunnersReport = false;
        }

        /// <summary>
        /// Only the game type, pickoff flag and practice type come from the caller. The other four
        /// settings are reset to false or null.
        /// </summary>
        public ShowVideoOptions(GameType gameType, bool showPickoffs, PracticeSessionType practiceType)
        {
            OpenedFromPracticeSessionList = false;
            OpenedFromReports = false;
            GameType = gameType;
            ShowPickoff = showPickoffs;
            PracticeType = practiceType;
            PlaylistName = null;
            IsPickoffOrBaserunnersReport = false;
        }

        private string _playlistName;
        public string PlaylistName { get => _playlistName; set => _playlistName = value; }

        private bool _showPickoff;
        public bool ShowPickoff { get => _showPickoff; set => _showPickoff = value; }

        private GameType _gameType;
        public GameType GameType { get => _gameType; set => _gameType = value; }

        private PracticeSessionType _practiceType;
        public PracticeSessionType PracticeType { get => _practiceType; set => _practiceType = value; }

        private bool _isPickoffOrBaserunnersReport;
        public bool IsPickoffOrBaserunnersReport { get => _isPickoffOrBaserunnersReport; set => _isPickoffOrBaserunnersReport = value; }

        private bool _openedFromPracticeSessionList;
        public bool OpenedFromPracticeSessionList { get => _openedFromPracticeSessionList; set => _openedFromPracticeSessionList = value; }

        private bool _openedFromReports;
        public bool OpenedFromReports { get => _openedFromReports; set => _openedFromReports = value; }

        /// <summary>
        /// Derived on every read from GameType. Changing GameType through its setter also changes
        /// these two results.
        /// </summary>
        public bool IsSingleGame => GameType == GameType.SingleGame;

        public bool IsPracticeGame => GameType == GameType.PracticeGame;
    }

    public struct VideoParameters
    {
        public VideoParametersByPlayer CommonPlayer { get; set; }
        public VideoParametersByPlayer LeftPlayer { get; set; }
        public VideoParametersByPlayer RightPlayer { get; set; }
    }

    public struct VideoParametersByPlayer
    {
        public IEnumerable<VideoAsset> VideoAssetsList { get; set; }
        public TimeSpan VideoProgressPosition { get; set; }
        public VideoAsset VideoAssetSelected { get; set; }
    }

    public sealed class MessageBusNavigationStateProvider : INavigationStateProvider
    {
        /// <summary>
        /// Falls back to the ReactiveUI global MessageBus.Current, so all instances built this way
        /// share one bus.
        /// </summary>
        public MessageBusNavigationStateProvider() : this(MessageBus.Current) { }

        public MessageBusNavigationStateProvider(IMessageBus bus)
        {
            if (bus == null)
            {
                throw new ArgumentNullException(nameof(bus));
            }

            // A dot separates the prefix from the channel name. For example, GoToAtBatVideo
            // becomes "Navigation.GoToAtBatVideo".
            var contract = "Navigation.";

            GoToAtBatVideo = new MessageBusStateMessage<IReadOnlyAtBatVideoEvent, AtBatVideoOptions>(bus, contract + nameof(GoToAtBatVideo));
            GoToDataPanelVideo = new MessageBusStateMessage<IEnumerable<VideoAsset>, IPitchEvent, ShowVideoOptions>(bus, contract + nameof(GoToDataPanelVideo));
            ReturnToPreviousView = new MessageBusStateMessage(bus, contract + nameof(ReturnToPreviousView));
            SwitchToMultiGame = new MessageBusStateMessage(bus, contract + nameof(SwitchToMultiGame));
            SwitchToDataPanel = new MessageBusStateMessage(bus, contract + nameof(SwitchToDataPanel));
            OpenSettings = new MessageBusStateMessage(bus, contract + nameof(OpenSettings));
            ShowInfoCache = new MessageBusStateMessage(bus, contract + nameof(ShowInfoCache));
            OpenMultiangleVideoView = new MessageBusStateMessage<ShowVideoAssetsOptions>(bus, contract + nameof(OpenMultiangleVideoView));
            OpenSideBySidePlayView = new MessageBusStateMessage<ShowVideoAssetsOptions>(bus, contract + nameof(OpenSideBySidePlayView));
            ReturnBackFromVideoView = new MessageBusStateMessage(bus, contract + nameof(ReturnBackFromVideoView));
            SaveHorizontalPositionScrollTabs = new MessageBusStateMessage<double?>(bus, contract + nameof(SaveHorizontalPositionScrollTabs));
            SaveDataFilterScrollVerticalPosition = new MessageBusStateMessage<DataFilterScrollPositionParameters>(bus, contract + nameof(SaveDataFilterScrollVerticalPosition));
            // Unlike the multi-entity providers, these channels are constructed directly and
            // receive no scheduler argument.
            VideoCompareModeState = new MessageBusStateMessage<VideoCompareMode>(bus, contract + nameof(VideoCompareModeState));
        }

        public IStateMessage<IReadOnlyAtBatVideoEvent, AtBatVideoOptions> GoToAtBatVideo { get; }

        public IStateMessage<IEnumerable<VideoAsset>, IPitchEvent, ShowVideoOptions> GoToDataPanelVideo { get; }

        public IStateMessage ReturnToPreviousView { get; }

        public IStateMessage SwitchToMultiGame { get; }

        public IStateMessage SwitchToDataPanel { get; }

        public IStateMessage OpenSettings { get; }

        public IStateMessage ShowInfoCache { get; }

        public IStateMessage<ShowVideoAssetsOptions> OpenMultiangleVideoView { get; }

        public IStateMessage<ShowVideoAssetsOptions> OpenSideBySidePlayView { get; }

        public IStateMessage ReturnBackFromVideoView { get; }
        public IStateMessage<double?> SaveHorizontalPositionScrollTabs { get; }
        public IStateMessage<DataFilterScrollPositionParameters> SaveDataFilterScrollVerticalPosition { get; }

        public IStateMessage<VideoCompareMode> VideoCompareModeState { get; }
    }
}
