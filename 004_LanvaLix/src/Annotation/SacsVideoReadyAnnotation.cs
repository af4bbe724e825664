/*
 * Operations annotation that records a fixture Guid, a sync timestamp, a key string and a webhook
 * state next to the inherited Content.
 */
using System;

namespace LanvaLix.Annotation
{
    public class SacsVideoReadyAnnotation : OperationsAnnotation
    {
        public Guid FixtureId { get; set; }

        public DateTime SyncDate { get; set; }

        public String SecretKey { get; set; }

        public WebHookState WebHookState { get; set; }

    }
}
