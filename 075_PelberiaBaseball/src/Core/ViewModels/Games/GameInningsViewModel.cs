using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources;
using Pelberia.Common;

using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;


namespace Pelberia.Baseball.Core.ViewModels.Games;

/// <summary>
/// Holds the inning list from the state provider and keeps two tri-state "all" boxes, one for top
/// halves and one for bottom halves, in step with each inning's selection.
/// </summary>
public sealed partial class GameInningsViewModel<T> : ViewModelBase<IReactiveList<InningViewModel<T>>> where T : Game
{
    private readonly ICommonGameStateProvider<T> _stateProvider;
    private readonly ISingleGameTelemetry _singleGameTelemetry;

    private GameInningsViewModel()
    {
        // Fody hack - need this here so it doesn't complain, see https://github.com/Fody/PropertyChanged/issues/474
    }

    public GameInningsViewModel(ICommonGameStateProvider<T> stateProvider, ISingleGameTelemetry singleGameTelemetry)
    {
        _stateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));
        _singleGameTelemetry = singleGameTelemetry ?? throw new ArgumentNullException(nameof(singleGameTelemetry));

        // Takes the current inning list at once and on each later change, and assigns it as Model.
        _stateProvider
            .InningViewModels
            .ListenIncludeLatest(this, x => Model = x)
            .DisposeWith(this);
    }

    /// <summary>
    /// Checkbox logic
    /// </summary>
    [Reactive]
    public partial bool? AreAllTopInningsSelected { get; set; }

    /// <summary>
    /// Checkbox logic
    /// </summary>
    [Reactive]
    public partial bool? AreAllBottomInningsSelected { get; set; }

    /// <summary>
    /// Runs on each new inning list; subscriptions tied to the model are disposed with it, so
    /// handlers are not stacked.
    /// </summary>
    protected override void OnModelChanged()
    {
        if (Model == null)
        {
            return;
        }

        // NOTE : you might be think, Model is an IReactiveNotifyCollectionItemChanged so I should use ListenChanged instead of these weird HasValue triggers to get this bool set.
        // The problem is ListenChanged doesn't refire when new item is added to the parent view collection... ugh.
        // And yeah, nested property notify is a hassle. Sidecar models could also work if some models are built for the UI.

        Model.ChangeTrackingEnabled = true;

        var props = new List<string>() { nameof(InningViewModel<T>.IsTopSelected), nameof(InningViewModel<T>.IsBottomSelected) };
        // Recomputes both "all" boxes whenever any inning's top or bottom selection flag changes;
        // with an empty list All is true, so both boxes become true.
        Model.ItemChanged
            .Where(x => props.Contains(x.PropertyName))
            .Select(x => x.Sender)
            .Subscribe(_ =>
            {
                // either turn it true or turn it false if they are all not properly selected.
                if (Model.All(inning => inning.Top.IsSelected))
                {
                    AreAllTopInningsSelected = true;
                }
                else if (Model.All(inning => inning.Top.IsSelected == false))
                {
                    AreAllTopInningsSelected = false;
                }
                else
                {
                    // Some tops selected and some not: the box shows undecided.
                    AreAllTopInningsSelected = null;
                }

                // Bottom state is worked out the same way; the early returns only end this
                // handler.
                if (Model.All(inning => inning.Bottom.IsSelected))
                {
                    AreAllBottomInningsSelected = true;
                    return;
                }

                if (Model.All(inning => inning.Bottom.IsSelected == false))
                {
                    AreAllBottomInningsSelected = false;
                    return;
                }

                AreAllBottomInningsSelected = null;
            })
            .DisposeWithModel(this);

        // Skip(1) drops the value WhenAnyValue emits on subscribe, so rebuilding the model does
        // not reset every inning or send telemetry.
        this.WhenAnyValue(vm => vm.AreAllTopInningsSelected)
            .Skip(1)
            .Subscribe(allTopSelected =>
            {
                // Null means a mixed selection set by the ItemChanged handler; it must not
                // overwrite the innings, but the first top half is still sent as the selected
                // half.
                if (allTopSelected.HasValue)
                {
                    // Innings already matching the box means the ItemChanged handler set it.
                    var isTeamToggle = !Model.All(inning => inning.Top.IsSelected == allTopSelected.Value);
                    // do top inning selection
                    Model.DoNow(x => x.Top.IsSelected = allTopSelected.Value);
                    if (isTeamToggle)
                    {
                        TrackTeamAtBatsToggled(allTopSelected.Value);
                    }
                }

                // With an empty inning list this sends null as the selected half.
                var selectedInningHalf = Model.FirstOrDefault()?.Top;

                _stateProvider.SelectedInningHalf.Send(selectedInningHalf);
            })
            .DisposeWithModel(this);

        this.WhenAnyValue(vm => vm.AreAllBottomInningsSelected)
            .Skip(1)
            .Subscribe(allBottomSelected =>
            {
                if (allBottomSelected.HasValue)
                {
                    var isTeamToggle = !Model.All(inning => inning.Bottom.IsSelected == allBottomSelected.Value);
                    // do bottom inning selection
                    Model.DoNow(x => x.Bottom.IsSelected = allBottomSelected.Value);
                    if (isTeamToggle)
                    {
                        TrackTeamAtBatsToggled(allBottomSelected.Value);
                    }
                }

                var selectedInningHalf = Model.FirstOrDefault()?.Bottom;

                _stateProvider.SelectedInningHalf.Send(selectedInningHalf);
            })
            .DisposeWithModel(this);
    }

    /// <summary>
    /// Reports a team-wide show or hide; only sent when a box moves to true or false, never for
    /// undecided.
    /// </summary>
    private void TrackTeamAtBatsToggled(bool isSelected)
    {
        _singleGameTelemetry.Track(
            _stateProvider.Game.GetCurrentOrDefault(),
            "teamAtBatsToggled",
            "User toggled all at-bats for team via inning selector",
            isSelected ? "show All" : "hide All");
    }
}
