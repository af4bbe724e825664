/*
 * Applies mouse selection on a timeline to three kinds of item: incidents, rows hit on a
 * TrackableBox, and matrix columns. MouseDown stores a SelectionState and applies it at once,
 * unless the item is already selected, in which case MouseUp applies it. The state's Handled flag
 * ensures each state is applied only once. Incidents use a helper that is swapped whenever
 * HasAltSelection changes. Rows and columns keep Ctrl/Shift helpers, which remember a Shift anchor
 * between clicks. A focus request from the view model clears everything and selects the given
 * incident.
 */
using DynamicData;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;
using System.Reactive.Disposables;
namespace Pelberia.Client.Controls.Timeline;
public class SelectionManager : IDisposable
{
    public SelectionManager(BaseTimelineViewModel dataContext, View host)
    {
        _dataContext = dataContext;
        _host = host;
        _hotKeyConfig = HotKey.Configuration;
        _rowSelectionHelper = new(_hotKeyConfig);
        _matrixColumnSelectionHelper = new(_hotKeyConfig);
        _dataContext.WhenAnyValue(x => x.HasAltSelection).Subscribe(altSelection =>
        {
            // WhenAnyValue emits the current value on subscription, so the incident helper is set
            // during construction before any click arrives. Swapping the helper drops its previous
            // Shift anchor.
            _incidentSelectionHelper = altSelection ? new CtrlAndAltSelectionHelper<IncidentViewModel>(_hotKeyConfig) : new CtrlAndShiftSelectionHelper<IncidentViewModel>(_hotKeyConfig);
        }).DisposeWith(Disposables);
        _dataContext.IncidentToFocus.Subscribe(incident =>
        {
            UnselectAll();
            // Treated as a plain left click with no modifiers, so only this incident ends up
            // selected.
            HandleIncidentSelection(incident, new MouseEventData(SKPoint.Empty, 1, MouseButton.Left, true, ModifierKeys.None, false));
        }).DisposeWith(Disposables);
    }
    private void HandleSelection()
    {
        if (_selectionState is null || _selectionState.Handled)
        {
            return;
        }
        var changed = false;
        // No Ctrl or cmd :
        var ctrlCmd = _hotKeyConfig?.CtrlOrCmdPlatformModifier ?? ModifierKeys.None;
        // A left click without Ctrl/Cmd replaces the selection, so rows, incidents and matrix
        // columns are all cleared first. A right click keeps the existing selection.
        if (!_selectionState.HasModifier(ctrlCmd) &&
            _selectionState.MouseData.Button == MouseButton.Left)
        {
            UnselectAll();
            changed = true;
        }
        if (_selectionState.DataItem is IncidentViewModel incidentToSelect)
        {
            HandleIncidentSelection(incidentToSelect, _selectionState.MouseData);
            _selectionState.Handled = true;
            // Incidents return early because HandleIncidentSelection invalidates the host itself.
            return;
        }
        if (_selectionState.View is TrackableBox)
        {
            _rowSelectionHelper.MakeSelection(_selectionState.MouseData, _selectionState.DataItem as RowViewModel, _dataContext.Rows);
            changed = true;
        }
        if (_selectionState.View is Matrix.Views.MatrixColumnsView)
        {
            // A MatrixColumnsView hit assumes the data context is a MatrixViewModel.
            _matrixColumnSelectionHelper.MakeSelection(_selectionState.MouseData, _selectionState.DataItem as MatrixColumnViewModel, ((MatrixViewModel)_dataContext).Columns);
            changed = true;
        }
        // Marked handled even when nothing matched, so MouseUp will not apply the same state
        // again.
        _selectionState.Handled = true;
        if (changed)
        {
            _host.Invalidate();
        }
    }
    private void HandleIncidentSelection(IncidentViewModel incidentToSelect, MouseEventData mouseData)
    {
        _incidentSelectionHelper.MakeSelection(mouseData, incidentToSelect, _dataContext.Incidents);
        _dataContext.HandleIncidentSelection(incidentToSelect);
        _host.Invalidate();
    }
    private void UnselectAll()
    {
        _dataContext.Rows.ForEach(x =>
        {
            x.IsSelected = false;
            x.Incidents.ForEach(incident => incident.IsSelected = false);
        });
        if (_dataContext is MatrixViewModel matrix)
        {
            matrix.IsSelectAllActive = false;
            matrix.Columns.ForEach(c => c.IsSelected = false);
        }
    }
    public void MouseDown(SelectionState selectionState)
    {
        _selectionState = selectionState;
        // A press on an already selected item is left for MouseUp, so the selection stays
        // unchanged while the button is held. A null state also reaches HandleSelection, which
        // returns immediately.
        if (_selectionState?.IsSelected != true)
        {
            HandleSelection();
        }
    }
    public void MouseUp()
    {
        HandleSelection();
    }
    public void Dispose() =>
        Disposables?.Dispose();
    protected CompositeDisposable Disposables = new();
    private readonly BaseTimelineViewModel _dataContext;
    private readonly View _host;
    private readonly HotKeyConfig _hotKeyConfig;
    private SelectionState? _selectionState;
    private readonly CtrlAndShiftSelectionHelper<RowViewModel> _rowSelectionHelper;
    private readonly CtrlAndShiftSelectionHelper<MatrixColumnViewModel> _matrixColumnSelectionHelper;
    private CtrlSelectionHelper<IncidentViewModel> _incidentSelectionHelper;
    internal class CtrlSelectionHelper<T>(HotKeyConfig hotKeyConfig) where T : ISelectable
    {
        public virtual void MakeSelection(MouseEventData mouseData, T? selectable, IEnumerable<T> dataContextRows)
        {
            if (selectable is null)
            {
                return;
            }
            var ctrlOrCmd = _hotKeyConfig?.CtrlOrCmdPlatformModifier ?? ModifierKeys.None;
            if (mouseData.ModifierKeys.HasFlag(ctrlOrCmd))
            {
                // With Ctrl/Cmd only the clicked item changes: a left click toggles it, while a
                // right click always leaves it selected.
                selectable.IsSelected = mouseData.Button == MouseButton.Right || !selectable.IsSelected;
            }
            else
            {
                // Without Ctrl/Cmd every other item is deselected, except when the right button is
                // pressed on an item that is already selected. That case keeps the whole
                // selection.
                if (mouseData.Button != MouseButton.Right ||
                    !selectable.IsSelected)
                {
                    foreach (var item in dataContextRows.Except([selectable]))
                    {
                        item.IsSelected = false;
                    }
                }
                SetSelected(mouseData.ModifierKeys, selectable, dataContextRows);
            }
        }
        protected virtual void SetSelected(ModifierKeys modifiers, T selectable, IEnumerable<T> dataContextRows) => selectable.IsSelected = true;
        protected readonly HotKeyConfig? _hotKeyConfig = hotKeyConfig;
    }
    internal class CtrlAndAltSelectionHelper<T>(HotKeyConfig hotKeyConfig) : CtrlSelectionHelper<T>(hotKeyConfig) where T : ISelectableIncident
    {
        public override void MakeSelection(MouseEventData mouseData, T? selectable, IEnumerable<T> dataContextRows)
        {
            var ctrlOrCmd = _hotKeyConfig?.CtrlOrCmdPlatformModifier ?? ModifierKeys.None;
            if (mouseData.ModifierKeys.HasFlag(ctrlOrCmd) &&
                mouseData.ModifierKeys.HasFlag(ModifierKeys.Alt))
            {
                // Ctrl+Alt on a selected incident affects every incident whose position and
                // duration are near-equal to it. A left click deselects that group and a right
                // click keeps it selected.
                if (selectable!.IsSelected)
                {
                    foreach (var item in dataContextRows.Where(x => x.ScaledPosition.NearEqualTo(selectable.ScaledPosition) && x.ScaledDuration.NearEqualTo(selectable.ScaledDuration)))
                    {
                        item.IsSelected = mouseData.Button == MouseButton.Right;
                    }
                }
                else
                {
                    SetSelected(mouseData.ModifierKeys, selectable, dataContextRows);
                }
            }
            else
            {
                base.MakeSelection(mouseData, selectable, dataContextRows);
            }
        }
        protected override void SetSelected(ModifierKeys modifiers, T selectable, IEnumerable<T> dataContextRows)
        {
            // Alt turns selection into group selection: every incident that matches the clicked
            // one's position and duration is selected, the clicked one included.
            if (modifiers.HasFlag(ModifierKeys.Alt))
            {
                foreach (var item in dataContextRows.Where(x => x.ScaledPosition.NearEqualTo(selectable!.ScaledPosition) && x.ScaledDuration.NearEqualTo(selectable.ScaledDuration)))
                {
                    base.SetSelected(modifiers, item, dataContextRows);
                }
            }
            else
            {
                base.SetSelected(modifiers, selectable, dataContextRows);
            }
        }
    }
    internal class CtrlAndShiftSelectionHelper<T>(HotKeyConfig hotKeyConfig) : CtrlSelectionHelper<T>(hotKeyConfig) where T : ISelectable
    {
        public override void MakeSelection(MouseEventData eventData, T? selectable, IEnumerable<T> dataContextRows)
        {
            // Any click without Shift moves the range anchor to the clicked item. Shift clicks
            // leave the anchor alone, so repeated Shift clicks all extend from the same start.
            if (!eventData.ModifierKeys.HasFlag(ModifierKeys.Shift))
            {
                // IndexOf gives -1 when the item is absent, which leaves no start for a range.
                var startIndex = dataContextRows.IndexOf(selectable!);
                _shiftSelectionStartIndex = startIndex >= 0 ? startIndex : null;
            }
            base.MakeSelection(eventData, selectable, dataContextRows);
        }
        protected override void SetSelected(ModifierKeys modifiers, T selectable, IEnumerable<T> dataContextRows)
        {
            // Selects the inclusive range between the anchor and the clicked item in either
            // direction. With anchor 2, a Shift click on index 5 selects 2 to 5, and a Shift click
            // on index 0 selects 0 to 2. Ctrl+Shift takes the toggle path instead and never
            // reaches this range.
            if (modifiers.HasFlag(ModifierKeys.Shift) && _shiftSelectionStartIndex.HasValue)
            {
                var selectionEndIndex = dataContextRows.IndexOf(selectable!);
                var start = Math.Min(_shiftSelectionStartIndex.Value, selectionEndIndex);
                var end = Math.Max(_shiftSelectionStartIndex.Value, selectionEndIndex);
                for (var i = start; i <= end; i++)
                {
                    base.SetSelected(modifiers, dataContextRows.ElementAt(i), dataContextRows);
                }
            }
            else
            {
                base.SetSelected(modifiers, selectable, dataContextRows);
            }
        }
        private int? _shiftSelectionStartIndex;
    }
}
