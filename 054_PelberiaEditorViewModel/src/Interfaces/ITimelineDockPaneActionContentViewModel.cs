using System.ComponentModel;
namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Timeline panel complex interface
    /// Action panel content
    /// </summary>
    public interface ITimelineDockPaneActionContentViewModel : IDockPaneActionContentViewModel, IDockPaneContentViewModel, IPaneDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// Saves current text overlay as custom edit.
        /// </summary>
        Task SaveAsCustomEdit();
    }
}
