/*
 * Hosts one segment type tab in a selection dialog and decides when Accept is allowed. Accept
 * requires a selected type plus a dirty flag. The flag is set by an ended edit, a saved rename or
 * recolor, a selection change after Initialize, or a preselected default whose name or color
 * differs from PreviousSegmentValues. Initialize reads DefaultSegmentTypeId and
 * PreviousSegmentValues, so both are set beforehand. On accept, the tab may unarchive the chosen
 * type before the base accept runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Dialog view model for selecting a timeline segment
/// </summary>
public sealed class SelectTimelineSegmentDialogViewModel : SelectionDialogViewModel
{
    private readonly IDependencyInjectionContainer _diContainer;

    private SegmentTypeSelectionTabViewModel _segmentsTypeTab;

    /// <summary>
    /// Set by MarkAsDirty and never cleared in this class.
    /// </summary>
    private bool _isDirty;

    public override bool HasValidResult => _segmentsTypeTab.AllAvailableItems.SelectedItem != null && _isDirty;

    /// <summary>
    /// Id of a default segment type
    /// </summary>
    public string DefaultSegmentTypeId { get; set; }

    /// <summary>
    /// Name and color values of a segment
    /// </summary>
    public (string Name, string Color)? PreviousSegmentValues { get; set; }

    public SelectTimelineSegmentDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IDependencyInjectionContainer diContainer) : base(infrastructureBroker, appBroker)
    {
        _diContainer = diContainer;

        Title = "Timeline Segment Library";
        MinWidth = 624;

        // The tab is created through the container. Its events are moved to the main thread before
        // MarkAsDirty refreshes the accept command.
        _segmentsTypeTab = _diContainer.CreateInstance<SegmentTypeSelectionTabViewModel>();
        Observable.FromEventPattern<EventHandler<EventArgs>, EventArgs>(h => _segmentsTypeTab.EditEnded += h, h => _segmentsTypeTab.EditEnded -= h)
                  .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                  .Subscribe(_ => MarkAsDirty())
                  .DisposeWith(Disposables);

        Observable.FromEvent<TimelineSegmentTypeViewModel>(h => _segmentsTypeTab.TimelineSegmentTypeUpdated += h, h => _segmentsTypeTab.TimelineSegmentTypeUpdated -= h)
                  .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                  .Subscribe(_ => MarkAsDirty())
                  .DisposeWith(Disposables);
    }

    private void MarkAsDirty()
    {
        _isDirty = true;
        // Re-evaluates HasValidResult through the command's can-execute state.
        AcceptCommand.RaiseCanExecuteChanged();
    }

    protected override IEnumerable<ISelectionTabViewModel> GetAllTabs()
    {
        yield return _segmentsTypeTab;
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        // Matches by Id. If nothing matches, the dialog starts with no selection and stays clean.
        var defaultSegment = _segmentsTypeTab.AllAvailableItems.Items.FirstOrDefault(st => st.Model.Id == this.DefaultSegmentTypeId);
        if (defaultSegment != null)
        {
            _segmentsTypeTab.AllAvailableItems.SelectedItems.Add(defaultSegment);

            if (IsSegmentDifferentFromSegmentType(defaultSegment))
                MarkAsDirty();
        }
        // This is subscribed only after the default is added, so preselecting the default does not
        // by itself mark the dialog dirty.
        Observable.FromEvent(h => _segmentsTypeTab.AllAvailableItems.SelectionChanged += h, h => _segmentsTypeTab.AllAvailableItems.SelectionChanged -= h)
                  .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                  .Subscribe(_ => MarkAsDirty())
                  .DisposeWith(Disposables);
    }

    /// <summary>
    /// Returns false when there are no previous values. For example, previous ("Intro",
    /// "#ffff0000") against a type named "Intro" with color "#ff00ff00" returns true.
    /// </summary>
    private bool IsSegmentDifferentFromSegmentType(TimelineSegmentTypeViewModel defaultSegmentType)
    {
        if (PreviousSegmentValues is not null)
        {
            var (name, color) = PreviousSegmentValues.Value;
            return defaultSegmentType.Name != name || defaultSegmentType.Color != color;
        }
        return false;
    }

    public override void Accept()
    {
        _segmentsTypeTab.OnAccepted();
        base.Accept();
    }

    /// <summary>
    /// Returns null when nothing is selected.
    /// </summary>
    public SegmentTypeGenericModel GetSingleResult()
    {
        return _segmentsTypeTab?.AllAvailableItems?.SelectedItem?.Model;
    }
}
