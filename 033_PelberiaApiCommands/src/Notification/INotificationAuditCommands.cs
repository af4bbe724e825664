/*
 * Counts notification attempts for a given type, template name, contextual entity and context key,
 * and returns the count as a long.
 */
using System.Threading.Tasks;
using LanvaLix.Notification;

namespace Pelberia.Api.Commands.Notification
{
    public interface INotificationAuditCommands
    {
        Task<long> GetAttemptCount(NotificationType type, string templateName, string contextualEntityId, string contextKey);
    }
}
