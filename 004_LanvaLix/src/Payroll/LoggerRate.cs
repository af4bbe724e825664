using System.Collections.Generic;

namespace LanvaLix.Payroll
{
    /// <summary>
    /// Pay rate for a payment group in one sport and league. Competition and conference lists can
    /// narrow it further.
    /// </summary>
    public class LoggerRate : ApiEntity
    {
        // PaymentGroup specific distinction for who we're paying
        public uint PaymentGroup { get; set; }

        // The sport associated to this rate
        public DocumentRef Sport { get; set; }
        
        // The league associated to this rate
        public DocumentRef League { get; set; }
        
        // associated competition(s)
        public List<DocumentRef> Competitions { get; set; }
        
        // associated conference(s)
        public List<DocumentRef> Conferences { get; set; }
        
        // Phase associated to this rate
        public uint Phase { get; set; }

        /// <summary>
        /// Marks a separate rate variant that applies when this flag is set.
        /// </summary>
        public bool IsDvd { get; set; }
        
        public decimal Amount { get; set; }

        /// <summary>
        /// Tells how Amount is to be applied.
        /// </summary>
        public RateType RateType { get; set; }
    }
}
