/*
 * Keeps track of which camera angle each player under a multi-angle parent shows, and notifies
 * listeners when any player's angle changes. Init must run before anything else: it stores the
 * parent and localization service, builds one AnglePlayerState per control, and forwards each
 * player's non-empty angle changes to AngleChanged. It then wires one of two update paths. In
 * multi-angle mode, a change to CurrentAngles assigns an angle to each slot. In side-by-side mode,
 * each player's own Angles list drives its choice. Both paths remember choices in SavedAngles, so
 * a player keeps its angle while that angle is still offered.
 */
namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    using Pelberia.Baseball.Model.Games;
    using Pelberia.Baseball.Video;
    using Pelberia.Baseball.Video.Localization;
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Collections.Generic;
    using System.Reactive;
    using ReactiveUI;
    using Pelberia.Controls.Extensions;
    using Pelberia.VideoPlayer.Core;
    using Pelberia.Common;
    using Avalonia;

    public class AnglePlayersState : ReactiveObject
    {
        private SyncPoint _currentSyncPoint;

        /// <summary>
        /// Every player's angle change is relayed here and exposed through AngleChanged.
        /// </summary>
        private readonly ISubject<AnglePlayerState> _angleChanged = new Subject<AnglePlayerState>();

        private string[] _allAngles = Array.Empty<string>();
        private string[] _currentAngles = Array.Empty<string>();
        private bool _isOverlay = false;
        private int? _numberOfAngles = null;
        /// <summary>
        /// Four slots, indexed by slot number in multi-angle mode and by PlayerId in side-by-side
        /// mode, so PlayerId values used there must lie in 0 to 3.
        /// </summary>
        private string[] _savedAngles = new string[4];

        /// <summary>
        /// The position in this array is the preference order: a lower index is preferred. The
        /// entries are localized names, so they are compared with localized angle strings, not enum
        /// values. The order is the model's preset order of the camera angles, Unknown last.
        /// </summary>
        private static readonly string[] AnglePriorities = VideoAngles.Order(
            Enum.GetValues<VideoCameraAngle>().Where(a => a != VideoCameraAngle.Unknown).Select(VideoAngles.Localize))
            .Append(VideoAngles.Localize(VideoCameraAngle.Unknown))
            .ToArray();

        /// <summary>
        /// Returns angles.FirstOrDefault() when there is no filter angle or no filter selection.
        /// Example: the angles are A, B and C with priorities 2, 0 and 5, the filter angle has
        /// priority 1, and the selection is {B, C}. B is skipped because 0 &lt; 1, and C is
        /// returned. When filter data is present, angles must be non-empty, since angles[0] is
        /// read.
        /// </summary>
        internal static string GetFirstAvailableDataFilterSelectedAngleOrDefault(string[] angles, string[] dataFilterSelectedAngles, string dataFilterAngle)
        {
            if (dataFilterAngle == null || dataFilterSelectedAngles == null || dataFilterSelectedAngles.Length == 0) return angles.FirstOrDefault();

            int selectedDataFilterAnglePriority = GetDataFilterAnglePriority(dataFilterAngle);
            var asLoggedAngleName = VideoAngles.TryGetAsLoggedAngle(angles[0]);

            // As logged at first position when alone has less priority than at last position/multi angle selection
            if (!string.IsNullOrWhiteSpace(asLoggedAngleName) && dataFilterSelectedAngles.Contains(asLoggedAngleName) && dataFilterSelectedAngles.Length > 1)
            {
                angles = angles.Except(new[] { asLoggedAngleName }).ToArray();
            }

            // Keys are priority indexes. All angles missing from AnglePriorities map to 100, so
            // several angles may share the same key.
            var anglesWithPriority = angles.Select(a => new KeyValuePair<int, string>(GetDataFilterAnglePriority(a), a)).ToArray();

            // Angles are scanned in list order. The first one whose priority index is at or
            // after the filter angle's index, and which is also in the filter selection, wins: a
            // selected angle ranked before the filter angle is passed over for one ranked after it.
            var anglePositionSaved = anglesWithPriority.FirstOrDefault(a => a.Key >= selectedDataFilterAnglePriority && dataFilterSelectedAngles.Contains(a.Value)).Value;

            // If nothing matched, this is the first entry of the possibly reduced list, or null
            // when that list is empty.
            return anglePositionSaved ?? angles.FirstOrDefault();
        }

        /// <summary>
        /// The index into AnglePriorities, with 100 for any name not in it, so all unlisted names
        /// tie with each other.
        /// </summary>
        private static int GetDataFilterAnglePriority(string angleName)
        {
            var index = Array.FindIndex(AnglePriorities, x => x == angleName);
            if (index < 0) index = 100;
            return index;
        }

        public IObservable<AnglePlayerState> AngleChanged => _angleChanged;

        public AnglePlayerState[] PlayerStates { get; private set; }

        public string[] AllAngles
        {
            get { return _allAngles; }
            set { this.RaiseAndSetIfChanged(ref _allAngles, value); }
        }

        public string[] CurrentAngles
        {
            get { return _currentAngles; }
            set { this.RaiseAndSetIfChanged(ref _currentAngles, value); }
        }

        public string[] SavedAngles
        {
            get { return _savedAngles; }
            set { this.RaiseAndSetIfChanged(ref _savedAngles, value); }
        }

        public SyncPoint CurrentSyncPoint
        {
            get => _currentSyncPoint;
            set => this.RaiseAndSetIfChanged(ref _currentSyncPoint, value);
        }

        /// <summary>
        /// True only when more than one angle remains once the as-logged entry is excluded:
        /// AsLogged plus X gives a count of 1 and false, while X plus Y gives true.
        /// </summary>
        public bool IsAllAnglesMultiAngle => Helpers.Count(AllAngles.Except(new[] { MultiAnglesVideoPlayerBase.AsLoggedAngleName })) > 1;

        public bool IsCurrentAnglesMultiAngle => Helpers.Count(CurrentAngles.Except(new[] { MultiAnglesVideoPlayerBase.AsLoggedAngleName })) > 1;

        public MultiAnglesVideoPlayerBase ParentPlayer { get; private set; }

        public int? NumberOfAngles { get => _numberOfAngles; private set => this.RaiseAndSetIfChanged(ref _numberOfAngles, value); }

        public bool IsOverlay
        {
            get { return _isOverlay; }
            set { this.RaiseAndSetIfChanged(ref _isOverlay, value); }
        }

        private IVideoLocalizationService _localizationService;
        public BehaviorSubject<Unit> LocalizeChanged { get; } = new(Unit.Default);

        public string SyncText { get => _localizationService.Sync; }
        public string SetText { get => _localizationService.Set; }
        public string GoToText { get => _localizationService.GoTo; }
        public string AdjustVideoText { get => _localizationService.AdjustVideo; }
        public string MoveVideoNoteText { get => _localizationService.MoveVideoNote; }
        public string AdjustLeftVideoText { get => _localizationService.AdjustLeftVideo; }
        public string AdjustRightVideoText { get => _localizationService.AdjustRightVideo; }
        public string ChangeVideoOpacityText { get => _localizationService.ChangeVideoOpacity; }
        public string AdjustTransparencyVideoNoteText { get => _localizationService.AdjustTransparencyVideoNote; }
        public string SliderLText { get => _localizationService.SliderL; }
        public string SliderRText { get => _localizationService.SliderR; }
        public string ResetAllText { get => _localizationService.ResetAll; }
        public string OverlayUppercaseText { get => _localizationService.OverlayUppercase; }
        public string VideoPlayerStopwatchText { get => _localizationService.VideoPlayerStopwatch; }
        public string VideoPlayerInText { get => _localizationService.VideoPlayerIn; }
        public string VideoPlayerOutText { get => _localizationService.VideoPlayerOut; }

        /// <summary>
        /// The i counter is read for VideoPlayers[i] before i++ runs in the same argument list, so
        /// each control is paired with the video player at its own index and gets that index as
        /// PlayerId. VideoPlayers therefore needs at least as many entries as there are controls.
        /// </summary>
        public void Init(MultiAnglesVideoPlayerBase parentPlayer, IEnumerable<object> playerControls, IVideoLocalizationService localizationService)
        {
            ParentPlayer = parentPlayer;
            _localizationService = localizationService;

            var i = 0;
            PlayerStates = playerControls.Select(c => new AnglePlayerState(ParentPlayer, ParentPlayer.VideoPlayers[i], c, i++, _localizationService)).ToArray();

            CurrentSyncPoint = SyncPoint.Create(Helpers.Count(ParentPlayer.VideoPlayers));

            // Select(c => p) swaps each event for the state that raised it, and states whose Angle
            // is empty are dropped.
            ToAll(p => p.AngleChanged.Select(c => p).Where(a => !string.IsNullOrEmpty(a.Angle)).Subscribe(a => _angleChanged.OnNext(a)));

            // The mode is read once here, so a later change of IsSideBySideMode does not switch
            // the update path.
            if (ParentPlayer.IsSideBySideMode) InitSideBySideAnglesUpdate();
            else InitMultiAnglesUpdate();

            ParentPlayer.WhenAnyValue(p => p.IsPlayerContainerVisible).Subscribe(v => ToAll(p => p.IsPlayerContainerVisible = v));
            // The mode check runs on every IsOverlay change, so the parent's overlay flag is
            // copied only while the parent is in side-by-side mode.
            ParentPlayer.WhenAnyValue(p => p.IsOverlay).Where(w => ParentPlayer.IsSideBySideMode).Subscribe(a => IsOverlay = a);
        }

        /// <summary>
        /// Null or empty gives null, and a single entry gives 1 even if that entry is the as-logged
        /// name. Otherwise the as-logged entries are not counted: AsLogged, X and Y gives 2.
        /// </summary>
        public void UpdateNumberOfAngles(string[] angles)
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

        private void InitMultiAnglesUpdate()
        {
            this.WhenAnyValue(x => x.CurrentAngles).Subscribe(_ =>
            {
                var angles = CurrentAngles;
                if (IsCurrentAnglesMultiAngle)
                {
                    var usedAngles = new List<string>();

                    // Slots processed are limited to min(4, angle count). With three angles, slots
                    // 0 to 2 are updated and any further players keep their previous angles.
                    for (int i = 0; i < Math.Min(SavedAngles.Length, angles.Length); i++)
                    {
                        var orderedAngles = VideoAngles.Order(angles, i).ToArray();

                        var angle = SavedAngles[i];
                        // A saved angle is reused while it is still offered. Otherwise the slot
                        // takes the first angle in this slot's order that no earlier slot has used
                        // in this pass.
                        if (angle == null || !angles.Contains(angle))
                        {
                            angle = orderedAngles.FirstOrDefault(d => !usedAngles.Contains(d)) ?? orderedAngles.FirstOrDefault();
                            // What is saved can differ from the angle displayed now: slot 1 saves
                            // the data-filter choice and other slots save the first angle not held
                            // by earlier saved slots. The saved value takes effect on the next
                            // CurrentAngles change if it is still offered.
                            SavedAngles[i] = i == 1 ? SetAngleSelectedFromDataFilter(i, orderedAngles, angle) : SetDefaultAngle(i, orderedAngles);
                        }

                        usedAngles.Add(angle);

                        // The forced data-filter angle replaces only what slot 1 displays;
                        // SavedAngles is left unchanged.
                        if (ParentPlayer.ForceSetCameraAngleFilterAngles && i == 1 && !string.IsNullOrWhiteSpace(ParentPlayer?.AngleSelectedFromDataFilter))
                            angle = ParentPlayer?.AngleSelectedFromDataFilter;

                        PlayerStates[i].UpdateAngles(angles, angle);
                    }
                }
                else
                {
                    // With one angle or none, every player gets the same list and its first entry.
                    ToAll(p => p.UpdateAngles(CurrentAngles, CurrentAngles.FirstOrDefault()));
                }

                UpdateNumberOfAngles(CurrentAngles);
            });
        }

        private void InitSideBySideAnglesUpdate()
        {
            // Each player is handled on its own, whenever its Angles change to a non-empty list.
            PlayerStates.DoNow(state => state.WhenAnyValue(s => s.Angles).Where(w => w.Any()).Subscribe(_ =>
            {
                var angles = state.Angles;
                var forceSetCameraAngleFilterAnglesForPlayer = ParentPlayer.ForceSetCameraAngleFilterAngles && IsForceSetCameraAngleFilterAngles(state.PlayerId);
                if (state.IsCurrentAnglesMultiAngle)
                {
                    var usedAngles = new List<string>();

                    var orderedAngles = VideoAngles.Order(angles, 0).ToArray();
                    var angle = SavedAngles[state.PlayerId];
                    if (angle == null || !angles.Contains(angle))
                    {
                        angle = orderedAngles.FirstOrDefault(d => !usedAngles.Contains(d)) ?? orderedAngles.FirstOrDefault();
                        // Only the player chosen as the filter target saves the data-filter angle;
                        // every other player saves the first ordered angle.
                        SavedAngles[state.PlayerId] = IsSetAnglesSelectedFromDataFilter(state.PlayerId) ? SetAngleSelectedFromDataFilter(state.PlayerId, orderedAngles, angle) : orderedAngles.FirstOrDefault();
                    }

                    usedAngles.Add(angle);

                    // As in multi-angle mode, the forced angle changes only the display and is not
                    // saved.
                    if (forceSetCameraAngleFilterAnglesForPlayer && !string.IsNullOrWhiteSpace(ParentPlayer?.AngleSelectedFromDataFilter))
                        angle = ParentPlayer?.AngleSelectedFromDataFilter;

                    state.UpdateAngles(angles, angle);
                }
                else
                {
                    state.UpdateAngles(state.Angles, state.Angles.FirstOrDefault());
                }

                state.UpdateNumberOfAngles(state.Angles);
            }));
        }

        /// <summary>
        /// The cast requires a side-by-side parent; this method and
        /// IsForceSetCameraAngleFilterAngles are called only from the side-by-side path.
        /// </summary>
        private bool IsSetAnglesSelectedFromDataFilter(int playerId)
        {
            if (playerId < 0) return false;

            var sideBySideParentPlayer = (SideBySideVideoPlayerBase)ParentPlayer;
            return playerId == sideBySideParentPlayer.ForceSetCameraAngleFilterAnglesPlayerIndex;
        }

        /// <summary>
        /// No target index means no forcing. An index of -1 applies forcing to every player, and
        /// any other index applies it only to the matching PlayerId.
        /// </summary>
        private bool IsForceSetCameraAngleFilterAngles(int playerId)
        {
            var sideBySideParentPlayer = (SideBySideVideoPlayerBase)ParentPlayer;
            if (!sideBySideParentPlayer.ForceSetCameraAngleFilterAnglesPlayerIndex.HasValue) return false;

            if (sideBySideParentPlayer.ForceSetCameraAngleFilterAnglesPlayerIndex == -1) return ParentPlayer.ForceSetCameraAngleFilterAngles;

            return ParentPlayer.ForceSetCameraAngleFilterAngles && playerId == sideBySideParentPlayer.ForceSetCameraAngleFilterAnglesPlayerIndex;
        }

        /// <summary>
        /// An exact match for the filter angle in the list wins. Otherwise the priority search
        /// picks one, and the result can be null when angles is empty.
        /// </summary>
        private string SetAngleSelectedFromDataFilter(int i, string[] angles, string nextAvailableAngle)
        {
            if (!string.IsNullOrEmpty(ParentPlayer?.AngleSelectedFromDataFilter))
            {
                var equivalentSelectedDataFilterAngle = angles.FirstOrDefault(a => a == ParentPlayer?.AngleSelectedFromDataFilter) ?? GetFirstAvailableDataFilterSelectedAngleOrDefault(angles, ParentPlayer.DataFilterSelectedAngles, ParentPlayer?.AngleSelectedFromDataFilter);
                return equivalentSelectedDataFilterAngle;
            }

            return SetDefaultAngle(i, angles);
        }

        /// <summary>
        /// Returns the first angle not held by any earlier slot. Example: SavedAngles starts with A
        /// and B, angles are A, B and C, index 2 gives C. If every angle is taken, the first angle
        /// is returned.
        /// </summary>
        private string SetDefaultAngle(int index, string[] angles)
        {
            return angles.FirstOrDefault(a => !SavedAngles.Take(index).Contains(a)) ?? angles.FirstOrDefault();
        }

        /// <summary>
        /// PlayerStates stays null until Init runs, so this may only be called afterwards.
        /// </summary>
        private void ToAll(Action<AnglePlayerState> action)
        {
            foreach (var p in PlayerStates)
            {
                action.Invoke(p);
            }
        }
    }
}
