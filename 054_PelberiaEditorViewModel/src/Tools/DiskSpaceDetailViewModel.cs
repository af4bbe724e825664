/*
 * Display model for one category of disk space, with its title, icon, command and tooltips. It
 * derives two percentages of TotalSpace, one for UsedSpace and one for ProtectedSpace, and
 * recomputes them whenever an operand changes. The percentages have private setters, so they
 * change only through these subscriptions.
 */
using System.Windows.Input;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Abstract;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Tools;

public partial class DiskSpaceDetailViewModel : ReactiveViewModel
{
    [Reactive]
    public partial string Title { get; set; }

    [Reactive]
    public partial string IconResourceName { get; set; }

    [Reactive]
    public partial long UsedSpace { get; set; }

    [Reactive]
    public partial long ProtectedSpace { get; set; }

    [Reactive]
    public partial long TotalSpace { get; set; }

    [Reactive]
    public partial double UsedPercentage { get; private set; }

    [Reactive]
    public partial double ProtectedPercentage { get; private set; }

    [Reactive]
    public partial ICommand Command { get; set; }

    [Reactive]
    public partial string CommandText { get; set; }

    [Reactive]
    public partial string CommandTooltip { get; set; }

    [Reactive]
    public partial string InfoTooltip { get; set; }

    public DiskSpaceDetailViewModel()
    {
        // This also fires on subscription, so both percentages hold values as soon as the
        // constructor finishes.
        this.WhenAnyValue(x => x.UsedSpace, x => x.TotalSpace)
            .Subscribe(values => UsedPercentage = CalculatePercentage(values))
            .DisposeWith(Disposables);

        this.WhenAnyValue(x => x.ProtectedSpace, x => x.TotalSpace)
            .Subscribe(values => ProtectedPercentage = CalculatePercentage(values))
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Returns 0.0 when the total is zero instead of dividing by it. Multiplying by 100.0 first
    /// makes the arithmetic floating-point. For example, (250, 1000) gives 25.0. A portion larger
    /// than the total gives a value above 100.
    /// </summary>
    private static double CalculatePercentage((long, long) values)
    {
        if (values.Item2 != 0)
        {
            return values.Item1 * 100.0 / values.Item2;
        }

        return 0.0;
    }
}
