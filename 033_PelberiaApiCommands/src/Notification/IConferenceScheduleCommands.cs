/*
 * Schedules upload reports; takes only an optional cancellation token and returns no value.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Notification
{
    public interface IConferenceScheduleCommands
    {
             Task ScheduleUploadReports(CancellationToken cancellationToken = default);
    }
}
