/*
 * Adds job progress view models and removes them by id.
 */
using Pelberia.Editor.ViewModel.Tools;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IJobProgressManager
	{
        void AddJob(JobProgressViewModel job);

        void RemoveJob(Guid id);
    }
}
