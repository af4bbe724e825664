/*
 * Builds a two-item context menu for a timeline slider that sets a trim in or trim out point at a
 * clicked player position. Each item's command forwards the stored position to the matching
 * control panel command and then raises CloseRequested so the menu can be closed.
 */
using ReactiveUI;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Media;
using System.Windows.Input;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu;

public class SliderContextMenuViewModel : IContextMenuViewModelWithCloseRequest
{
    /// <summary>
    /// Fixed at construction, so both items act on the same position; a click elsewhere needs a new
    /// instance.
    /// </summary>
    private readonly double _clickedPlayerPosition;

    private readonly ControlPanelViewModel _controlPanel;

    public event Action? CloseRequested;

    public IEnumerable<ContextMenuItemViewModel> Items { get; }

    public ICommand SetTrimInCommand { get; }

    public ICommand SetTrimOutCommand { get; }

    public SliderContextMenuViewModel(
        ControlPanelViewModel controlPanel,
        double clickedPlayerPosition)
    {
        _controlPanel = controlPanel;
        _clickedPlayerPosition = clickedPlayerPosition;

        SetTrimInCommand = ReactiveCommand.Create(DoSetTrimIn);

        SetTrimOutCommand = ReactiveCommand.Create(DoSetTrimOut);

        // Item labels are read once, here, from the control panel's TooltipProvider.
        var setNewInPoint = new ContextMenuItemViewModel(
            text: controlPanel.TooltipProvider.SetNewInPoint,
            command: SetTrimInCommand);
        var setNewOutPoint = new ContextMenuItemViewModel(
            text: controlPanel.TooltipProvider.SetNewOutPoint,
            command: SetTrimOutCommand);
        Items = new List<ContextMenuItemViewModel>
        {
            setNewInPoint, setNewOutPoint
        };
    }

    private void DoSetTrimIn()
    {
        _controlPanel.SetCutOrTrimInToClickedPositionCommand.ExecuteIfCan(_clickedPlayerPosition);
        // Raised after the forwarded call in both handlers, so closing does not depend on that
        // call's outcome.
        this.CloseRequested?.Invoke();
    }

    private void DoSetTrimOut()
    {
        _controlPanel.SetCutOrTrimOutToClickedPositionCommand.ExecuteIfCan(_clickedPlayerPosition);
        this.CloseRequested?.Invoke();
    }
}
