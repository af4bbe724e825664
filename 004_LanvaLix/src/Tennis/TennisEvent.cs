/*
 * Tennis event document holding only identity, update time, owner and an internal flag.
 */
namespace LanvaLix.Tennis
{
    using System;

    public class TennisEvent:IApiEntity, IDocument
    {
        public string Id { get; set; }

        public uint Iid { get; set; }

        public DateTime Updated { get; set; }

        public OwnerRef Owner { get; set; }

        public bool Internal { get; set; }
    }
}
