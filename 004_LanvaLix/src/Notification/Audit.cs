/*
 * Records one notification for auditing: its type, template and context, the delivery attempts
 * made and whether it failed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Notification
{
    public class Audit : ApiEntity
    {
        public NotificationType Type { get; set; }

        public string TemplateName { get; set; }

        public string ContextualEntityId { get; set; }

        public string ContextKey { get; set; }

        public List<NotificationAttempt> Attempts { get; set; }

        public bool Failed { get; set; }

        /// <summary>
        /// Attempts starts as an empty list, so attempts can be appended without a null check.
        /// </summary>
        public Audit()
        {
            Attempts = new List<NotificationAttempt>();
        }
    }
}
