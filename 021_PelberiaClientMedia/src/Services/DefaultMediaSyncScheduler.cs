/*
 * Sets up the shared default sync scheduler: it runs tasks on TaskScheduler.Default, passes 3 to
 * the base constructor and turns on reserving slots for high-priority jobs.
 */
using System.Threading.Tasks;

namespace Pelberia.Client.Media.Services
{
    internal class DefaultMediaSyncScheduler : MediaSyncScheduler
    {
        public override TaskScheduler Scheduler { get; } = TaskScheduler.Default;

        public DefaultMediaSyncScheduler()
            :base(3)
        {
            ReserveSlotsForHighPriorityJobs = true;
        }
    }
}
