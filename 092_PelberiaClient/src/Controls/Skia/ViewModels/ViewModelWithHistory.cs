using System.Windows.Input;
using ReactiveUI;
using Pelberia.Client.History;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Client.Controls.Skia.ViewModels;

/// <summary>
/// Provides a base class for view models.
/// </summary>
public class ViewModelWithHistory : ReactiveViewModel
{
    private bool _isEditing;

    protected ViewModelWithHistory(IMultiLevelHistory history)
    {
        History = history;
        UndoCommand = ReactiveCommand.Create(History.Undo, History.WhenAnyValue(h => h.CanUndo));
        RedoCommand = ReactiveCommand.Create(History.Redo, History.WhenAnyValue(h => h.CanRedo));
    }

    /// <summary>
    /// Determines whether the view model instance is currently being edited.
    /// </summary>
    public virtual bool IsEditing { get => _isEditing; set => this.RaiseAndSetIfChanged(ref _isEditing, value); }

    /// <summary>
    /// Determines whether the view model instance can use the telestrate mode.
    /// </summary>
    public virtual bool CanUseTelestrate => false;

    /// <summary>
    /// Undo history for edits made through this view model; UndoCommand and RedoCommand act on it.
    /// </summary>
    public IMultiLevelHistory History { get; }

    public ICommand UndoCommand { get; }

    public ICommand RedoCommand { get; }
}
