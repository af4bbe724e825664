/*
 * Combines the progress of background jobs into one TotalProgress value. AddJob and RemoveJob keep
 * _jobs and _subscribeDictionary in step, with one Percentage subscription per job Id. Every add,
 * every remove and every percentage change runs Update. Jobs exposes _jobs read-only, so callers
 * change the list only through these two methods.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Tools;

/// <summary>
/// Represents job stats
/// </summary>
public partial class JobProgressStatsViewModel : Client.Controls.Timeline.ViewModelWithSubscriptions, IJobProgressManager
{
    /// <summary>
    /// Gets the jobs
    /// </summary>
    public ReadOnlyObservableCollection<JobProgressViewModel> Jobs { get; }

    /// <summary>
    /// Gets or sets the title
    /// </summary>
    [Reactive]
    public partial string Title { get; set; }

    /// <summary>
    /// Gets whether there are any jobs.
    /// </summary>
    public bool HasJobs => _jobs.Any();

    /// <summary>
    /// Gets whether all jobs are done.
    /// </summary>
    public bool HasAllJobsDone => _jobs.AllAndNotEmpty(x => x.Percentage >= 100);

    /// <summary>
    /// Gets or sets the total progress
    /// </summary>
    [Reactive]
    public partial int TotalProgress { get; private set; }

    private readonly Dictionary<Guid, IDisposable> _subscribeDictionary = new();

    private readonly ObservableCollection<JobProgressViewModel> _jobs = new();

    public JobProgressStatsViewModel()
    {
        Title = "Background Tasks";
        Jobs = new(_jobs);
    }

    public void AddJob(JobProgressViewModel job)
    {
        // A repeated Id is rejected before anything is added, so neither the list nor the
        // subscription map gets a second entry.
        if (_jobs.FirstOrDefault(x => x.Id == job.Id) is not null)
        {
            throw new InvalidOperationException("Job with the same ID already exists.");
        }

        _jobs.Add(job);

        var subscription = job.WhenAnyValue(x => x.Percentage)
            .Subscribe(_ => Update());
            
        _subscribeDictionary.Add(job.Id, subscription);

        Update();
    }

    public void RemoveJob(Guid id)
    {
        // An unknown Id is ignored. The subscription is disposed so that later Percentage changes
        // of the removed job no longer trigger Update.
        var job = _jobs.FirstOrDefault(x => x.Id == id);
        if (job is null) return;
        _jobs.Remove(job);
            
        _subscribeDictionary.TryGetValue(job.Id, out var subscription);
        if (subscription is not null)
        {
            subscription.Dispose();
            _subscribeDictionary.Remove(job.Id);
        }

        Update();
    }

    /// <summary>
    /// Finished jobs are left out of the average: with jobs at 100, 40 and 60, the pending ones
    /// give (40+60)/2 = 50. The int cast truncates, so 33.3 becomes 33. HasJobs and HasAllJobsDone
    /// are computed, which is why the change notification at the end is raised by hand.
    /// </summary>
    private void Update()
    {
        // pending jobs
        var pending = _jobs.Where(x => x.Percentage < 100).ToArray();

        if (!HasJobs)
        {
            TotalProgress = 0;
        }
        else if (HasAllJobsDone)
        {
            TotalProgress = 100;
        }
        else
        {
            TotalProgress = (int)pending.Average(x => x.Percentage);
        }
            
        // force update
        this.RaisePropertyChanged(new[] { nameof(HasJobs), nameof(HasAllJobsDone) });
    }
}
