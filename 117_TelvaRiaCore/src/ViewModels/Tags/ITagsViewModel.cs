/*
 * Defines the shared contract of a tag view: which kind of tab it is, whether it is active and
 * enabled, the data filter it edits, and its navigation and reset calls. TagViewType names each
 * kind.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.ViewModels.Tags
{
    /// <summary>
    /// The out modifier makes the interface covariant, so a view over a concrete filter type can be
    /// held as an ITagsViewModel of IDataFilter, the form the factories return.
    /// </summary>
    public interface ITagsViewModel<out TFilterModel> : IDisposable
        where TFilterModel : IDataFilter
    {
        TagViewType ViewType { get; }
        bool IsActive { get; }
        bool IsEnabled { get; }
        TFilterModel Model { get; }

        Task OnNavigatedTo();
        void OnNavigatedFrom();
        void Reset();
    }

    /// <summary>
    /// Members without explicit values number from zero, so None is 0 and Spread 28. The short
    /// names below share the numbers of the play types they equal, so ToString on such a value may
    /// give either name.
    /// </summary>
    public enum TagViewType
    {
        None,
        OffensiveLineup,
        DefensiveLineup,
        BallHandlers,
        ShotResult,
        ShotDistance,
        ShotType,
        OutOfBounds,
        Games,
        PrimaryDefenders,
        DefenseHalfCourt,
        DefenseHalfCourtDefense,
        DefenseHalfCourtDoubleTrap,
        PlayType,
        PlayTypeCut,
        PlayTypeHalfCourt,
        PlayTypeHandOff,
        PlayTypeIso,
        PlayTypeMiscellaneous,
        PlayTypeOffScreen,
        PlayTypeOffensiveRebound,
        PlayTypeIsoDefenseCommits,
        PlayTypePAndRBallHandler,
        PlayTypePAndRRollMan,
        PlayTypePostUp,
        PlayTypeSpotUp,
        PlayTypeTransition,
        PeriodTime,
        Spread,

        // The names the tag tabs of the play-type views (114) use: the play types above under
        // their short names, and the tabs of their own.
        Iso = PlayTypeIso,
        PandRBallHandler = PlayTypePAndRBallHandler,
        PostUp = PlayTypePostUp,
        SpotUp = PlayTypeSpotUp,
        OffScreen = PlayTypeOffScreen,
        Handoff = PlayTypeHandOff,
        /// <summary>
        /// HammerScreen is set one past Spread, at 29, so it and the tabs after it up to
        /// FastBreakAssists at 35 get values of their own and never collide with a play type.
        /// </summary>
        HammerScreen = Spread + 1,
        Shakeup,
        Fouls,
        FastBreak,
        Adjustments,
        Assists,
        FastBreakAssists
    }
}
