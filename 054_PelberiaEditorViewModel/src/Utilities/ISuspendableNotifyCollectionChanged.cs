/*
 * Extends INotifyPropertyChanged with a read-write flag for suspending notifications. How the flag
 * is honored is left to implementers.
 */
using System.ComponentModel;

namespace Pelberia.Editor.ViewModel.Utilities
{
    public interface ISuspendableNotifyCollectionChanged : INotifyPropertyChanged
    {
        bool SupressNotification { get; set; }
    }
}
