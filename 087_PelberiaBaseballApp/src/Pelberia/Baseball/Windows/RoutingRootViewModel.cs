/*
 * Alternates a bindable CurrentViewModel between two child view model types each time
 * ToggleViewModelCommand executes. It starts as null, so the first execution selects
 * ChildViewModel1.
 */
using System;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Baseball.Windows;

public sealed class RoutingRootViewModel : ViewModelBase
{
    private readonly ReactiveCommand<object> _toggleViewModelCommand;
    private object? _currentViewModel;

    public RoutingRootViewModel()
    {
        _toggleViewModelCommand = ReactiveCommandOld.Create();
        // Anything other than a ChildViewModel1, including the initial null, switches to
        // ChildViewModel1. Each execution creates a fresh instance, so no state on a child carries
        // over between toggles.
        _toggleViewModelCommand.Subscribe(_ =>
        {
            if (CurrentViewModel is ChildViewModel1)
                CurrentViewModel = new ChildViewModel2();
            else
                CurrentViewModel = new ChildViewModel1();
        });
    }

    public ICommand ToggleViewModelCommand => _toggleViewModelCommand;

    public object? CurrentViewModel
    {
        get => _currentViewModel;
        // Raises a property-change notification only when the new reference differs from the old
        // one.
        set => this.RaiseAndSetIfChanged(ref _currentViewModel, value);
    }
}

public sealed class ChildViewModel1
{
    public ChildViewModel1()
    {

    }
}

public sealed class ChildViewModel2 : ViewModelBase
{
    public ChildViewModel2()
    {

    }
}
