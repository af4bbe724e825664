/*
 * Keeps the timeline row perspectives for an edit and tracks which one is selected. Init asks the
 * provider for perspectives built from every clip's tags, initializes each new one and selects the
 * saved title or else the first. Later tag additions on events that belong to listed clips ask for
 * more perspectives; only titles not yet present are added. Choosing a perspective passes it to
 * the bridge and saves its title to user options in the background. Init must run before tag
 * changes so that the game and edit are set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using System.Threading.Tasks;

using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Timeline;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class TimelinePerspectivesViewModel : ReactiveViewModel
    {
        private readonly EditType _editType;
        private readonly IEnumerable<CustomerClipRowBaseViewModel> _allClips;
        private readonly IUserConfigurationService _configuration;
        private readonly ITimelineBridgeWithPerspectives _bridge;
        private readonly ITimelineSourceEditPerspectivesProvider _perspectivesProvider;
        private readonly IDataProvider _dataProvider;
        private TimelineSourceEditPerspectiveBase _selectedRowPerspective;
        private GameRef _game;
        private CustomerEditState _edit;

        public ObservableCollection<TimelineSourceEditPerspectiveBase> RowPerspectives { get; }

        /// <summary>
        /// Shared instance with no bridge, configuration or provider. Its list stays empty, so its
        /// setter rejects every value.
        /// </summary>
        public static TimelinePerspectivesViewModel Empty = new();

        private TimelinePerspectivesViewModel()
        {
            RowPerspectives = new ObservableCollection<TimelineSourceEditPerspectiveBase>();
        }

        public TimelinePerspectivesViewModel(EditType editType,
            IEnumerable<CustomerClipRowBaseViewModel> allClips,
            IUserConfigurationService configuration,
            ITimelineBridgeWithPerspectives bridge,
            ITimelineSourceEditPerspectivesProvider provider,
            IDataAggregator dataAggregator,
            IDataProvider dataProvider) : this()
        {
            // A null bridge or configuration throws ArgumentException with the parameter name as
            // its message.
            _bridge = bridge ?? throw new System.ArgumentException(nameof(bridge));
            _perspectivesProvider = provider;
            _dataProvider = dataProvider;
            _editType = editType;
            _allClips = allClips;
            _configuration = configuration ?? throw new System.ArgumentException(nameof(configuration));

            // The subscription is disposed with Disposables.
            dataAggregator.EventTagsChanges
                .SubscribeAsync(OnEventTagChanged)
                .DisposeWith(Disposables);
        }

        private async Task OnEventTagChanged(EventTagOperation obj)
        {
            // Only Add operations are handled; every other action is ignored.
            if (obj.Action == EventTagOperation.OperationState.Add)
            {
                var tagsToLook = new List<EventTag>();
                foreach (var tag in obj.Tags)
                {
                    // A tag is kept when its Event equals the EventRef of a clip in a snapshot of
                    // _allClips, compared with GenericDataModelComparer.
                    var relevantClip = _allClips
                        .SafeToArray(3)
                        .FirstOrDefault(c => GenericDataModelComparer.Instance.Equals(c.EventRef, tag.Event));
                    if (relevantClip != null)
                    {
                        tagsToLook.Add(tag);
                    }
                }

                // The provider is called even when no tag matched. _game and _edit are null until
                // Init has run.
                var perspectives = await _perspectivesProvider.GetPerspective(_editType, tagsToLook, _game, _edit);
                foreach (var newPerspective in perspectives)
                {
                    // Titles act as keys. A perspective joins the collection before its Init is
                    // awaited, so the UI can see it before it is ready.
                    if (!RowPerspectives.Any(t => t.Title == newPerspective.Title))
                    {
                        RowPerspectives.Add(newPerspective);
                        await newPerspective.Init();
                    }
                }
            }
        }

        public async Task Init(CustomerEditState edit)
        {
            _edit = edit;
            // Takes the GameRef of the first clip that has one, or null when no clip does.
            _game = _allClips.Where(c => c.GameRef != null).Select(c => c.GameRef).FirstOrDefault();
            var perspectives = await _perspectivesProvider.GetPerspective(_editType,
                _allClips.SelectMany(c => c.Tags).ToList(), _game, edit);
            foreach (var perspective in perspectives)
            {
                if (!RowPerspectives.Any(t => t.Title == perspective.Title))
                {
                    RowPerspectives.Add(perspective);
                    await perspective.Init();
                }
            }

            // If the list is empty, null is assigned, which the setter rejects, so the selection
            // stays unchanged.
            var options = _configuration.Options.Current.TimelinePanelOptions;
            SelectedRowPerspective = RowPerspectives
                .FirstOrDefault(p => p.Title == options.PerspectiveTitle) ?? RowPerspectives.FirstOrDefault();
        }

        public TimelineSourceEditPerspectiveBase SelectedRowPerspective
        {
            get => _selectedRowPerspective;
            set
            {
                // RowPerspectives is set in every constructor, so null values and perspectives not
                // in the list are always rejected.
                if (RowPerspectives != null)
                {
                    if (value == null || !RowPerspectives.Contains(value))
                    {
                        return;
                    }
                }

                // Only a real change reaches the bridge and starts a save; the save task is not
                // awaited.
                if (this.TrySetAndRaiseIfChanged(ref _selectedRowPerspective, value))
                {
                    if (_bridge != null)
                    {
                        _bridge.SelectedRowPerspective = value;
                    }

                    Task.Run(SaveConfiguration);
                }
            }
        }

        private Task SaveConfiguration()
        {
            var options = _configuration?.Options.Current;
            // Skips the save when there is nothing to save or the stored title already matches,
            // for example after Init restores the saved perspective.
            if (options == null || _selectedRowPerspective == null ||
                options.TimelinePanelOptions?.PerspectiveTitle == _selectedRowPerspective?.Title)
            {
                return Task.CompletedTask;
            }

            // The in-memory option is updated first, then SaveTimelinePanelOptions persists it.
            _configuration.Options.Current.Update((TimelinePanelOptions x) =>
                { x.PerspectiveTitle = _selectedRowPerspective?.Title; });
            return _configuration.SaveTimelinePanelOptions();
        }
    }
}
