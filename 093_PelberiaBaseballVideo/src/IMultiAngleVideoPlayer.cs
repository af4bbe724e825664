using System;
using System.ComponentModel;
using System.Windows.Input;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Common.Collections;

namespace Pelberia.Baseball.Video
{
    /// <summary>
    /// Extends the basic player contract with multi-angle features. These cover choosing an asset
    /// type, preroll and angle, commands for sending to the editor and for header and footer view
    /// options, event-info text, stopwatch in and out points, and telemetry context for the
    /// selected angles. Asset types and prerolls arrive as ILoadableCollectionEx collections of
    /// named models. Localized captions are read-only strings that sit alongside
    /// UpdateLocalizedTerms. AreVideoControlsEnabled and IsPlayerContainerVisible let the host gate
    /// the controls and the container.
    /// </summary>
    public interface IMultiAngleVideoPlayer : IVideoPlayer, INotifyPropertyChanged, IDisposable
    {
        ICommand SendToNetEditorCommand { get; set; }
        ICommand SendToNetEditorFromPlayerCommand { get; set; }
        ICommand OpenEditsSlideOutCommand { get; set; }
        ICommand VideoPlayerViewOptionShowHeaderCommand { get; set; }
        ICommand VideoPlayerViewOptionShowFooterCommand { get; set; }
        PlayersLayout VideoScreenMode { get; set; }
        void LoadVideoAssets(ILoadableCollectionEx<NamedModel<VideoAssetType>> videoAssetTypes);
        void LoadPrerolls(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls);
        void LoadPrerollsPerPlayer(ILoadableCollectionEx<NamedModel<TimeSpan>> prerolls, int playerPos);
        string SelectedVideoAssetType { get; set; }
        string SelectedPreroll { get; set; }
        bool AddEditEnabled { get; set; }
        bool EditSlideOutIsChecked { get; set; }
        bool IsPlayerContainerVisible { get; set; }
        void ClearState();
        string AngleSelectedFromDataFilter { get; set; }
        /// <summary>
        /// Holds several angles, while AngleSelectedFromDataFilter holds a single string.
        /// </summary>
        string[] DataFilterSelectedAngles { get; set; }
        void UpdateLocalizedTerms();
        bool ShouldDisplayEventInfo { get; set; }
        string EventInfo { get; }
        void SetEventInfo(string eventInfo);
        string ViewCaption { get; }
        string VideoPlayerViewOptionShowHeaderCaption { get; }
        string VideoPlayerViewOptionShowFooterCaption { get; }
        /// <summary>
        /// chartHash is nullable and playerId defaults to -1, so callers with no chart or player
        /// can omit both.
        /// </summary>
        void UpdateAngleSelectedFromDataFilter(int? chartHash, string angle, bool clearState, int playerId = -1);
        string GetAngleNameForEditor(string angle);
        bool IsInPointVisible { get; set; }
        bool IsOutPointVisible { get; set; }
        
        /// <summary>
        /// In and out positions are doubles, unlike the TimeSpan StopwatchVideoDuration, so callers
        /// must agree on the unit they use.
        /// </summary>
        double InPointPosition { get; set; }
        
        double OutPointPosition { get; set; }
        TimeSpan StopwatchVideoDuration { get; }
        ICommand ResetStopwatchCommand { get; set; }
        ICommand SetInPointStopwatchCommand { get; set; }
        ICommand SetOutPointStopwatchCommand { get; set; }
        /// <summary>
        /// Hotkey commands are declared separately from the plain in and out commands, so each
        /// binding path can be wired on its own.
        /// </summary>
        ICommand SetInPointStopwatchHotkeyCommand { get; set; }
        ICommand SetOutPointStopwatchHotkeyCommand { get; set; }
        bool AreVideoControlsEnabled { get; set; }
        void RefreshSelectedAnglesTelemetryContext();
        string BuildSelectedAnglesContextForTelemetry();
    }
}
