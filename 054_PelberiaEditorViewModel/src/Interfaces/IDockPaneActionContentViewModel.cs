/*
 * Dock pane content that saves its edit asynchronously, has a transient edit id, and raises
 * property change notifications.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IDockPaneActionContentViewModel : IDockPaneContentViewModel, IPaneDescriptor, System.ComponentModel.INotifyPropertyChanged
    {
        Task SaveEdit();

        Guid EditTransientId { get; }
    }
}
