/*
 * Holds the state of a routable root view model that shows two video players side by side, with
 * most state kept as mirrored left and right pairs. It keeps injected state providers, a
 * notification service, preroll services and video telemetry, plus a set of commands for hot keys,
 * overlay opacity and zoom, playlist renaming and chart display. Per-side flags, playlist names,
 * selected items and last-selected videos complete the state. Telemetry flags and a context string
 * sit beside the overlay and compare-playlist state.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.Services.VideoPrerolls;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.Games
{
    public sealed partial class SideBySideVideoViewModel : RoutableViewModelBase,
        IRootViewModel
    {
        /// <summary>
        /// Every service reference here is readonly, so it can only be assigned by a field
        /// initializer or a constructor and stays fixed for the life of the instance.
        /// </summary>
        private readonly IDataFilterStateProvider _dataFilterStateProvider;
        private readonly IGameStateProvider _gameStateProvider;
        private readonly IMultiGameStateProvider _multiGameStateProvider;
        private readonly IMultiPracticeStateProvider _multiPracticeStateProvider;
        private readonly INavigationStateProvider _stateProvider;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Each player has its own preroll service field, and an array field of the same service
        /// type is declared next to them; all three references are fixed once construction ends.
        /// </summary>
        private readonly IVideoPrerollService _prerollServiceLeftPlayer;
        private readonly IVideoPrerollService _prerollServiceRightPlayer;
        private readonly IVideoPrerollService[] _prerollServices;
        private readonly IVideoTelemetry _videoTelemetry;
        /// <summary>
        /// This is the only command that takes a parameter, a string; each of the other commands
        /// takes Unit and carries no data.
        /// </summary>
        private readonly ReactiveCommand<string, Unit> _sendToNetEditorCommand;
        private readonly ReactiveCommand<Unit> _cancelEditPlayListNameCommand;
        private readonly ReactiveCommand<Unit> _decreaseVideoOpacityCommand;
        private readonly ReactiveCommand<Unit> _decreaseVideoZoomCommand;
        private readonly ReactiveCommand<Unit> _downHotKeyCommand;
        private readonly ReactiveCommand<Unit> _editCommand;
        private readonly ReactiveCommand<Unit> _editingPlayListNameCommand;
        private readonly ReactiveCommand<Unit> _gHotKeyCommand;
        private readonly ReactiveCommand<Unit> _hideStripCommand;
        private readonly ReactiveCommand<Unit> _increaseVideoOpacityCommand;
        private readonly ReactiveCommand<Unit> _increaseVideoZoomCommand;
        private readonly ReactiveCommand<Unit> _leftHotKeyCommand;
        private readonly ReactiveCommand<Unit> _playbackCommand;
        private readonly ReactiveCommand<Unit> _resetAllOverlayCommand;
        private readonly ReactiveCommand<Unit> _returnToGameCommand;
        private readonly ReactiveCommand<Unit> _rightHotKeyCommand;
        private readonly ReactiveCommand<Unit> _savePlayListNameCommand;
        private readonly ReactiveCommand<Unit> _setAdjustVideoHotKeyCommand;
        private readonly ReactiveCommand<Unit> _sHotKeyCommand;
        private readonly ReactiveCommand<Unit> _showBottomPlayListViewModeCommand;
        private readonly ReactiveCommand<Unit> _showInfoCacheCommand;
        private readonly ReactiveCommand<Unit> _showPitchChartCommand;
        private readonly ReactiveCommand<Unit> _showPlaybackCommand;
        private readonly ReactiveCommand<Unit> _showSprayChartCommand;
        private readonly ReactiveCommand<Unit> _sideBySideNextVideoCommand;
        private readonly ReactiveCommand<Unit> _sideBySidePreviousVideoCommand;
        private readonly ReactiveCommand<Unit> _spaceHotKeyCommand;
        private readonly ReactiveCommand<Unit> _upHotKeyCommand;

        /// <summary>
        /// Only the outer list reference is readonly; items can still be added, removed or replaced
        /// in it, and in the derived lists it holds.
        /// </summary>
        private readonly IList<IReactiveDerivedList<VideoAsset>> _filteredDataPanelAssets;
        private readonly IList<IReactiveList<VideoAsset>> _playlistWithPickoffs;
        /// <summary>
        /// The array reference is fixed, but its elements can be overwritten at any time, so
        /// readonly does not freeze the selected videos.
        /// </summary>
        private readonly VideoAsset[] _lastSelectedVideos;
        private bool _dataPanelVideo;
        private bool _isAdjustLeftVideo;
        /// <summary>
        /// Each adjust flag for the left and right video has a matching backup field of the same
        /// type, so there is a second copy of each side's adjust state.
        /// </summary>
        private bool _isAdjustLeftVideoBackup;
        private bool _isAdjustRightVideo;
        private bool _isAdjustRightVideoBackup;
        private bool _isAlreadyInitializedFromPlayer;
        private bool _isAtBatVideoLeftMode;
        private bool _isAtBatVideoRightMode;
        private bool _isBottomShowPlayListViewMode;
        private bool _isFromSingleGameLeft;
        private bool _isFromSingleGameRight;
        private bool _isInitializedShowPickoffs;
        private bool _isLeftInRenameMode;
        private bool _isRightInRenameMode;
        private bool _showPickoffLeft;
        private bool _showPickoffRight;
        private bool _showPickoffSwitchLeft;
        private bool _showPickoffSwitchRight;
        private bool _skipReloadPlaylist;
        private bool _videoTelemetryActive;
        /// <summary>
        /// This flag is paired with the overlay opacity context string further down and sits next
        /// to the other telemetry fields.
        /// </summary>
        private bool _suppressOverlayAdjustTelemetry;
        private string _videoTelemetryViewArea;
        /// <summary>
        /// Being const, the value 100 is fixed at compile time and typed as double, so zoom
        /// arithmetic with it stays in floating point.
        /// </summary>
        private const double CommonVideoZoomPercentageDefault = 100d;
        /// <summary>
        /// Unlike the readonly list of derived lists above, this field can be reassigned to a
        /// different list.
        /// </summary>
        private IList<ReactiveUI.IReactiveDerivedList<VideoAsset>> _playlists;
        private int[] _selectedPlayListVideoIndexes;
        /// <summary>
        /// Both selected-item fields are typed as object, so any value can be stored in them and
        /// readers must cast before use.
        /// </summary>
        private object _selectedItemLeftPlayList;
        private object _selectedItemRightPlayList;
        private string _selectedPrerollLeftPlayer;
        private string _selectedPrerollRightPlayer;
        private string[] _playlistNames;
        private VideoCompareMode _currentCompareMode;
        private PlayersLayout _screenModeSelected;
        private VideoCompareSettingsAtBatSingleGame _videoCompareSettingsAtBatSingleGame;
        private bool _isClosing;
        private bool _isInEditMode;
        private string _bipResult;
        private string _bipType;
        private string _nonBipResult;
        private bool _showSprayChart;
        private int _selectedPlayerIndex;
        /// <summary>
        /// This flag is declared alongside the overlay-adjust suppression flag and covers
        /// compare-playlist telemetry.
        /// </summary>
        private bool _suppressComparePlaylistTelemetry;
        private string _lastOverlayOpacityTelemetryContext;
    }
}
