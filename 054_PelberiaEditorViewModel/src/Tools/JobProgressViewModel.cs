using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Tools;

/// <summary>
/// Represents JobProgressViewModels
/// </summary>
public partial class JobProgressViewModel : ReactiveViewModel
{
    /// <summary>
    /// Gets the id of the job
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets or sets the title of the job
    /// </summary>
    [Reactive]
    public partial string Title { get; set; }
        
    /// <summary>
    /// Gets or sets the current status of the job
    /// </summary>
    [Reactive]
    public partial string Status { get; set; }
        
    /// <summary>
    /// Gets or sets the resource name of the icon for the job
    /// </summary>
    [Reactive]
    public partial string IconResourceName { get; set; }
        
    /// <summary>
    /// Gets or sets the progress of the job
    /// </summary>
    [Reactive]
    public partial double Percentage { get; set; }
        
    /// <summary>
    /// Gets or sets the open command 
    /// </summary>
    [Reactive]
    public partial ICommand OpenCommand { get; set; }
        
    /// <summary>
    /// Gets or sets the cancel command 
    /// </summary>
    [Reactive]
    public partial ICommand CancelCommand { get; set; }
        
    /// <summary>
    /// Gets or sets the activation command
    /// </summary>
    [Reactive]
    public partial ICommand ActivateCommand { get; set; }
        
    /// <summary>
    /// Gets or sets the open command tooltip
    /// </summary>
    [Reactive]
    public partial string OpenCommandTooltip { get; set; }
        
    /// <summary>
    /// Gets or sets the cancel command tooltip
    /// </summary>
    [Reactive]
    public partial string CancelCommandTooltip { get; set; }


    /// <summary>
    /// Id is fixed for the job's lifetime because the stats view model uses it to find, deduplicate
    /// and unsubscribe jobs.
    /// </summary>
    public JobProgressViewModel(Guid id)
    {
        Id = id;
    }
}
