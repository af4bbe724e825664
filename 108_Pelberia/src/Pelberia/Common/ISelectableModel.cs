/*
 * Describes a selectable item with change notification and an observable of bool, optionally
 * wrapping a typed model.
 */
using System.ComponentModel;

namespace Pelberia.Common
{
    public interface ISelectableModel : INotifyPropertyChanged, System.IObservable<bool>
    {
        bool IsSelected { get; set; }
    }

    public interface ISelectableModel<T> : ISelectableModel
    {
        T Model { get; }
    }
}
