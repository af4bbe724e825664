/*
 * Chooses which video preroll a multi-angle player shows as selected and builds the localized list
 * of choices. Init must run first, because it sets the player and collection and loads the list.
 * SetDefaultPreroll records the data source and practice type that decide the default.
 * OnSelectedPrerollChanged remembers a user choice in one of two slots: auto-created or
 * non-manual-source events, or manual events. SetPrerollAutomatically applies the matching choice
 * when the selected event changes, reloading the list and passing it to the player. Clear forgets
 * the user choices.
 */
namespace Pelberia.Baseball.Core.Services.VideoPrerolls;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common.Collections;
using Pelberia.Common;

/// <inheritdoc />
public class VideoPrerollService : IVideoPrerollService
{
    /// <summary>
    /// PrerollLocalize compares against this to pick the singular resource strings.
    /// </summary>
    private static readonly TimeSpan DefaultOneSecond = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Defaults: 0 seconds for manual team events, and 3 seconds for other data sources and for
    /// auto-created events.
    /// </summary>
    private static readonly TimeSpan DefaultPrerollTeamManualEvents = TimeSpan.FromSeconds(0);
    private static readonly TimeSpan DefaultPrerollPelberiaDataSource = TimeSpan.FromSeconds(3);
    private static readonly TimeSpan DefaultPrerollTeamAutoEvents = TimeSpan.FromSeconds(3);

    /// <summary>
    /// The default the list currently marks. SetPrerollAutomatically compares against it to skip
    /// needless reloads, and PrerollLocalize uses it to label the default entry.
    /// </summary>
    private TimeSpan _currentDefaultPreroll;
    /// <summary>
    /// Applied to auto-created events or non-manual data sources; starts at 3 seconds and is
    /// overwritten by a user choice.
    /// </summary>
    private TimeSpan _selectedPrerollAutoOrPelberiaEvents;
    private TimeSpan _selectedPrerollManualEvents;
    /// <summary>
    /// These flags mark that the matching value above came from a user choice; Clear resets them.
    /// </summary>
    private bool _setAutoOrPelberiaEventsPrerollByUser;
    private bool _setManualEventsPrerollByUser;
    /// <summary>
    /// Starts as MiLBAPI, the same fallback SetDefaultPreroll uses for a null source.
    /// </summary>
    private DataSourceType _currentDataSourceType = DataSourceType.MiLBAPI;
    private PracticeSessionType _currentPracticeType;
    private IMultiAngleVideoPlayer _player;
    private int _playerIndex;

    /// <summary>
    /// Keyed by practice type and whether the event was auto-created. A practice type without both
    /// entries would make the lookup in SetPrerollAutomatically throw KeyNotFoundException; Unknown
    /// is never looked up.
    /// </summary>
    private static readonly Dictionary<(PracticeSessionType Type, bool IsAutoCreated), TimeSpan> PracticePrerolls = new()
    {
        { (PracticeSessionType.BattingPractice, false), TimeSpan.FromSeconds(0) },
        { (PracticeSessionType.BattingPractice, true), TimeSpan.FromSeconds(3) },
        { (PracticeSessionType.Fielding, false), TimeSpan.FromSeconds(3) },
        { (PracticeSessionType.Fielding, true), TimeSpan.FromSeconds(3) },
        { (PracticeSessionType.InfieldPitchers, false), TimeSpan.FromSeconds(3) },
        { (PracticeSessionType.InfieldPitchers, true), TimeSpan.FromSeconds(3) },
        { (PracticeSessionType.LiveAtBats, false), TimeSpan.FromSeconds(0) },
        { (PracticeSessionType.LiveAtBats, true), TimeSpan.FromSeconds(0) }
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="VideoPrerollService"/> class.
    /// </summary>
    public VideoPrerollService()
    {
        // Starts from the 3-second non-manual default. Manual events also start at that value
        // until SetDefaultPreroll changes DefaultPreroll and Clear copies it.
        DefaultPreroll = DefaultPrerollPelberiaDataSource;
        _currentDefaultPreroll = DefaultPreroll;
        _selectedPrerollAutoOrPelberiaEvents = DefaultPrerollTeamAutoEvents;
        _selectedPrerollManualEvents = DefaultPreroll;
    }

    /// <inheritdoc />
    public bool SkipSetPrerollInit { get; set; }

    /// <inheritdoc />
    public TimeSpan DefaultPreroll { get; private set; }

    /// <inheritdoc />
    public ILoadableCollectionEx<NamedModel<TimeSpan>> VideoPrerolls { get; private set; }

    /// <inheritdoc />
    public IEnumerable<NamedModel<TimeSpan>> LocalizedPrerolls =>
        Helpers.Concat(Enumerable.Range(0, 11), 15, 20).Select(PrerollLocalize).ToArray();

    /// <inheritdoc />
    public void Init(IMultiAngleVideoPlayer player, ILoadableCollectionEx<NamedModel<TimeSpan>> videoPrerolls = null,
        int playerIndex = 0)
    {
        // A player is required; a null collection is replaced by a new one.
        _player = player ?? throw new ArgumentNullException(nameof(player));
        VideoPrerolls = videoPrerolls ?? new LoadableCollectionEx<NamedModel<TimeSpan>>(true);
        _playerIndex = playerIndex;

        // The loader reads LocalizedPrerolls each time it runs, so the labels follow
        // _currentDefaultPreroll as it changes.
        VideoPrerolls.InitLoad(_ => Task.FromResult(LocalizedPrerolls));

        BuildVideoPrerolls();
    }

    /// <inheritdoc />
    public void BuildVideoPrerolls()
    {
        // The previous selection is captured before Load and matched back by value afterwards. If
        // it no longer exists or was null, the entry equal to DefaultPreroll is looked up instead.
        var selectedPreroll = VideoPrerolls.Selected;

        VideoPrerolls.Load();

        VideoPrerolls.Selected = VideoPrerolls.FirstOrDefault(s => s.Model == selectedPreroll?.Model)
                                 ?? VideoPrerolls.FirstOrFirstOrDefault(x => x.Model == DefaultPreroll);

        // The player receives the reloaded list for this player's index.
        _player.LoadPrerollsPerPlayer(VideoPrerolls, _playerIndex);
    }

    /// <inheritdoc />
    public void SetDefaultPreroll(DataSourceType? dataSourceType,
        PracticeSessionType practiceType = PracticeSessionType.Unknown)
    {
        // A null source counts as MiLBAPI.
        _currentDataSourceType = dataSourceType ?? DataSourceType.MiLBAPI;
        _currentPracticeType = practiceType;

        // For a practice session, DefaultPreroll is left unchanged and SetPrerollAutomatically
        // reads the practice table instead. Example: a Manual source with no practice gives 0
        // seconds; any other source gives 3.
        if (practiceType == PracticeSessionType.Unknown)
        {
            DefaultPreroll = _currentDataSourceType == DataSourceType.Manual
                ? DefaultPrerollTeamManualEvents
                : DefaultPrerollPelberiaDataSource;
        }

        // Applied as for a manual, non-auto event with no previous event, so it returns early when
        // the computed default equals the current one.
        SetPrerollAutomatically(false, false);
    }

    public NamedModel<TimeSpan> OnSelectedPrerollChanged(IReadOnlyAtBatVideoEvent lastSelectedEvent, string prerollName)
    {
        // An unknown name gives null; the overload below ignores it, and it is returned to the
        // caller.
        var selectedPreroll = VideoPrerolls.FirstOrDefault(s => s.Name == prerollName);
        OnSelectedPrerollChanged(lastSelectedEvent, selectedPreroll);

        return selectedPreroll;
    }

    /// <inheritdoc />
    public void OnSelectedPrerollChanged(IReadOnlyAtBatVideoEvent lastSelectedEvent, NamedModel<TimeSpan> preroll)
    {
        // SetPrerollAutomatically raises SkipSetPrerollInit while it changes the selection, so a
        // call arriving in that window is not recorded as a user choice.
        if (SkipSetPrerollInit || lastSelectedEvent == null || preroll == null)
        {
            return;
        }

        // Auto-created events and every non-manual data source share one remembered value; only
        // non-auto events on a Manual source use the other.
        if (lastSelectedEvent.IsAutomaticallyCreated || _currentDataSourceType != DataSourceType.Manual)
        {
            _selectedPrerollAutoOrPelberiaEvents = preroll.Model;
            _setAutoOrPelberiaEventsPrerollByUser = true;
        }
        else
        {
            _selectedPrerollManualEvents = preroll.Model;
            _setManualEventsPrerollByUser = true;
        }
    }

    /// <inheritdoc />
    public void SetPrerollAutomatically(bool isAutoCreatedEvent, bool? isPreviouslySelectedEventAutomatic)
    {
        // Example: with no practice type, an auto-created event gives 3 seconds, and any other
        // event gives DefaultPreroll (0 for a Manual source). With BattingPractice, the table
        // gives 0 for manual events and 3 for auto-created ones.
        var currentDefaultPreroll = _currentPracticeType != PracticeSessionType.Unknown
            ? PracticePrerolls[(_currentPracticeType, isAutoCreatedEvent)]
            : isAutoCreatedEvent
                ? DefaultPrerollTeamAutoEvents
                : DefaultPreroll;

        // Nothing is reloaded when the default is unchanged and either the event kind matches the
        // previous one or no previous kind is given.
        if (_currentDefaultPreroll.Equals(currentDefaultPreroll) &&
            (!isPreviouslySelectedEventAutomatic.HasValue || isAutoCreatedEvent == isPreviouslySelectedEventAutomatic))
        {
            return;
        }

        SkipSetPrerollInit = true;
        // Updated before Load so the labels built by the reload can mark the new default.
        _currentDefaultPreroll = currentDefaultPreroll;

        VideoPrerolls.Load();

        if (isAutoCreatedEvent || _currentDataSourceType != DataSourceType.Manual)
        {
            // A non-auto event on a non-manual source uses the remembered value even without a
            // user choice, because that value starts at 3 seconds.
            if (_setAutoOrPelberiaEventsPrerollByUser || !isAutoCreatedEvent)
            {
                VideoPrerolls.Selected =
                    VideoPrerolls.FirstOrDefault(f => f.Model == _selectedPrerollAutoOrPelberiaEvents);
            }
            else
            {
                // An auto-created event with no user choice takes the computed default.
                VideoPrerolls.Selected = VideoPrerolls.FirstOrDefault(f => f.Model == currentDefaultPreroll);
            }
        }
        else if (_setManualEventsPrerollByUser)
        {
            // Manual events use the user's manual choice if there is one, otherwise the computed
            // default. If no entry matches, Selected becomes null.
            VideoPrerolls.Selected = VideoPrerolls.FirstOrDefault(f => f.Model == _selectedPrerollManualEvents);
        }
        else
        {
            VideoPrerolls.Selected = VideoPrerolls.FirstOrDefault(f => f.Model == currentDefaultPreroll);
        }

        _player.LoadPrerollsPerPlayer(VideoPrerolls, _playerIndex);

        SkipSetPrerollInit = false;
    }

    /// <inheritdoc />
    public void Clear()
    {
        // Values return to their starting state, except that the manual value and current default
        // follow the present DefaultPreroll, which SetDefaultPreroll may have changed. The list is
        // not reloaded here.
        _setAutoOrPelberiaEventsPrerollByUser = false;
        _setManualEventsPrerollByUser = false;
        _selectedPrerollAutoOrPelberiaEvents = DefaultPrerollTeamAutoEvents;
        _selectedPrerollManualEvents = DefaultPreroll;
        _currentDefaultPreroll = DefaultPreroll;
    }

    private NamedModel<TimeSpan> PrerollLocalize(int preroll)
    {
        var seconds = TimeSpan.FromSeconds(preroll);

        // There are four label forms: default or not, times one second or some other count.
        // Example: with a current default of 3, the value 3 gets the plural default label and 1
        // gets the singular plain label.
        var resource = seconds == _currentDefaultPreroll
            ? seconds == DefaultOneSecond
                ? Master.VideoPrerollSecondDefault
                : Master.VideoPrerollSecondsDefault
            : seconds == DefaultOneSecond
                ? Master.VideoPrerollSecond
                : Master.VideoPrerollSeconds;

        // The integer count fills the resource's format slot, while the model keeps the TimeSpan
        // that selection matching compares.
        var result = string.Format(resource, preroll);

        return new NamedModel<TimeSpan>(seconds, result);
    }
}
