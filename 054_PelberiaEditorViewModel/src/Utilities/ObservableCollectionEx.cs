using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Utilities;

/// <summary>
/// An observable collection whose change notices reach listeners on the dispatcher's thread. While
/// SupressNotification is set no notices go out; when it is cleared one reset notice tells
/// listeners to read the collection again.
/// </summary>
public class ObservableCollectionEx<T> : ObservableCollection<T>, ISuspendableNotifyCollectionChanged
{
    private readonly IDispatcher _dispatcher;
    private bool _supressNotification;

    public ObservableCollectionEx(IDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public ObservableCollectionEx(IDispatcher dispatcher, IEnumerable<T> items) : base(items)
    {
        _dispatcher = dispatcher;
    }

    public bool SupressNotification
    {
        get => _supressNotification;
        set
        {
            if (_supressNotification == value)
            {
                return;
            }

            _supressNotification = value;
            if (!value)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            }
        }
    }

    /// <summary>Runs the action with notices held back, then sends one reset.</summary>
    public void DoWithSupressNotification(Action action)
    {
        SupressNotification = true;
        try
        {
            action();
        }
        finally
        {
            SupressNotification = false;
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_supressNotification)
        {
            return;
        }

        if (_dispatcher is null || _dispatcher.CheckAccess())
        {
            base.OnCollectionChanged(e);
        }
        else
        {
            _dispatcher.Invoke(() => base.OnCollectionChanged(e));
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (_supressNotification)
        {
            return;
        }

        base.OnPropertyChanged(e);
    }
}
