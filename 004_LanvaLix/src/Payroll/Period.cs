/*
 * A dated period with a lock flag; LastGenerated stays null until it is assigned.
 */
using System;

namespace LanvaLix.Payroll
{
    public class Period : ApiEntity
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsLocked { get; set; }
        public DateTime? LastGenerated { get; set; }
    }
}
