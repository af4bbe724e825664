namespace LanvaLix.Payroll
{
    /// <summary>
    /// Filter option for payment records based on OpsNotes presence
    /// </summary>
    public enum OpsNotesFilter
    {
        /// <summary>
        /// AllRecords is zero, so an unset filter applies no OpsNotes condition.
        /// </summary>
        AllRecords,
        WithOpsNotes,
        WithoutOpsNotes
    }
}
