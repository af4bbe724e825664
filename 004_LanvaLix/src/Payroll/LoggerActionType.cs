/*
 * Logger action codes from 0 to 8; value 6 is unassigned, so DeletePossession is 7.
 */
namespace LanvaLix.Payroll
{
    public enum LoggerActionType
    {
        Unknown = 0,
        CreatePossession = 1,
        EditFlags = 2,
        AttachString = 3,
        AttachPlayByPlay = 4,
        EditShotLocation = 5,
        DeletePossession = 7,
        AttachPlayByPlayP15 = 8
    };
}
