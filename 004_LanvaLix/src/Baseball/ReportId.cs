namespace LanvaLix.Baseball
{
    /// <summary>
    /// Key of one row of a game report.
    /// </summary>
    public class ReportId
    {
        public uint Idd { get; set; }
    }
}
