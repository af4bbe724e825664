/*
 * Declares one nullable, parameterless event that implementers raise to ask to be closed.
 */
namespace Pelberia.Client.Controls.Skia.ViewModels;

public interface IContextMenuViewModelWithCloseRequest
{
    event Action? CloseRequested;
}
