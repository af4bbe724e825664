/*
 * Base record for one logged action: the logger, the timestamp, the game, job and sport, scopes,
 * source, action details, an asset reference and a hash. GetShallowCopyWithoutPII builds on
 * CreateShallowCopy, then swaps the user references on the copy for new ones that carry only Id
 * and Iid.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using LanvaLix.Operations;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Payroll
{
    public class LoggerTracking : ApiEntity
    {
        public UserRef Logger { get; set; }
        public DateTime Timestamp { get; set; }

        //IDS Properties
        public GameRef Game { get; set; }
        public JobRef Job { get; set; }
        public DocumentRef Sport { get; set; }
        public HashSet<string> Scopes { get; set; }
        public LoggerTrackingSource Source { get; set; }
        public LoggerTrackingActionType ActionType { get; set; }
        public LoggerTrackingActionPayload ActionPayload { get; set; }
        public LoggerTrackingActionCategory ActionCategory { get; set; }
        public LoggerTrackingActionModifier ActionModifier { get; set; }
        public LoggerTrackingAssetReference AssetReference { get; set; }
        public string Hash { get; set; }
        
		public LoggerTracking CreateShallowCopy()
        {
            // MemberwiseClone keeps the runtime type, so derived tracking types cast back
            // correctly; reference members such as Scopes and ActionPayload stay shared with the
            // source.
            return (LoggerTracking)this.MemberwiseClone();
        }
        
        public LoggerTracking GetShallowCopyWithoutPII()
        {
            var clone = CreateShallowCopy();
            // Sanitize shallow copies
            clone.Job = Job?.CreateShallowCopy();
            // The null-conditional operator skips this step when Job or its Assignee is null.
            if (clone.Job?.Assignee != null)
                clone.Job.Assignee = new UserRef()
                {
                    Id = clone.Job.Assignee.Id,
                    Iid = clone.Job.Assignee.Iid
                };
            // Logger is read without a null check, so it must be set before this call; every other
            // UserRef member stays at its default.
            clone.Logger = new UserRef()
            {
                Id   = clone.Logger.Id,
                Iid  = clone.Logger.Iid
            };
            return clone;
        }
    }
}
